/*
 * Declares a colored log entry, a string-params command delegate and an empty console component.
 */
using UnityEngine;

namespace mivoza
{
	public class LogElement
	{
		public string text;
		public Color color;
	}

	public class DeveloperConsole : MonoBehaviour
	{
		public delegate void ConsoleCommand(params string[] parameter);
	    	
		void Start()
		{
			
		}

		void Update()
		{

		}

	}
}
