using UnityEngine;
using System;
using System.Collections.Generic;

namespace mivoza {
    public class DevConsoleLogger {
        private List<LogElement> logs;
        /// <summary>
        /// Only Instance assigns this, so all callers share one logger.
        /// </summary>
        static DevConsoleLogger instance;


        /**
         * Private Constructor
         */
        DevConsoleLogger () {
            logs = new List<LogElement> ();
        }

        /**
         * Add a log to the DevConsoleLogger
         * 
         * @param string logText - text of the log
         * @param LogType type - Log Type
         * @param Color logColor - custom log color
         * 
         * @return void
         */
        public void addLog(string logText, LogType type, Color logColor = new Color ()) {
            logs.Add (new LogElement { text = logText, color = logColor });
            Debug.Log (logText);
        }

        /**
         * Get instance
         */
        public static DevConsoleLogger Instance {
            get {
                // Created on first access, so no logger exists until some code asks for one; every
                // later call gets this same object.
                if (instance == null) {
                    instance = new DevConsoleLogger ();
                }
                return instance;
            }
        }
    }
}
