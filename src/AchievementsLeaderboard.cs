/*
 * Connects the game to the Google Play Games social platform and turns progress counters stored in
 * PlayerPrefs into achievement unlocks. On Start the component survives scene loads and calls
 * initialize, which tries sign-in once per run. A successful sign-in runs loadAchievements,
 * whether it answers at once or later through the Authenticate callback. loadAchievements walks
 * the configured IDs, maps each to an AchievType by its array position, and lets checkAchiv
 * compare the stored counter against that achievement's threshold. Qualifying achievements go
 * through reportAchievement, which needs gpActive and, in the one-argument overload, a signed-in
 * user. The static isLogged and socialLoginTry flags are shared by every instance and every call
 * path.
 */
using UnityEngine;

using UnityEngine.SocialPlatforms;
using GooglePlayGames;

using System;

public class AchievementsLeaderboard : MonoBehaviour {
	/// <summary>
	/// Set in Awake; when more than one of these components exists, the last one to wake is the one
	/// kept here.
	/// </summary>
	public static AchievementsLeaderboard instance = null;
	/// <summary>
	/// Each member's numeric value is also its position in achievementsID, because getAchievID
	/// returns the members' declaration order, so the inspector arrays must list IDs in this same
	/// order.
	/// </summary>
	public enum AchievType { COLLECT_ALL_CELLS, FIRST_DEATH, DIE_10, DIE_100, DIE_300, COMPLETE_WORLD1, COMPLETE_WORLD2, COMPLETE_WORLD3, JUMP_100, JUMP_500, JUMP_1000, COMPLETE_BONUS1, COMPLETE_BONUS2, COMPLETE_BONUS3, FIRST_LEVEL };

	/// <summary>
	/// Gates every platform call: with it false, initialize does nothing, and reporting, the
	/// achievements UI and score submission all return early.
	/// </summary>
	public bool gpActive;
	/// <summary>
	/// Leaderboard ID passed to Social.ReportScore.
	/// </summary>
	public string leaderboard;
	public string leaderboardIOS;
	
	/// <summary>
	/// Static, so the sign-in result is shared across scenes and instances; it is written only
	/// inside the Authenticate callback.
	/// </summary>
	public static bool isLogged = false;
	// Set once sign-in has been tried in this run; kept in memory, so every launch tries again.
	public static bool socialLoginTry = false;

	/// <summary>
	/// Platform achievement IDs indexed by AchievType value; reportAchievement reads the entry at
	/// that index, so the array needs one entry per enum member.
	/// </summary>
	public string [] achievementsID;
	public string [] achievementsID_ios;
	
	static ILeaderboard m_Leaderboard =  null;
	
	/// <summary>
	/// Re-evaluates every configured achievement from local counters. Each ID is turned back into
	/// its position by getAchivIndex and cast to AchievType. With duplicate IDs the first position
	/// wins, and positions past the last enum member fall to the default case and report nothing.
	/// </summary>
	void loadAchievements () 
	{
		foreach (string id in achievementsID) 
		{
			int index = getAchivIndex (id);
			AchievType achiev = (AchievType) index;
			checkAchiv (achiev, false);
		}
	}

	/// <summary>
	/// Reports the achievement when its stored counter meets its threshold and completed is false;
	/// loadAchievements always passes false. Several cases read the same key with different
	/// thresholds. For example, a GlobalDiedTimes of 120 qualifies FIRST_DEATH, DIE_10 and DIE_100
	/// but not DIE_300. Missing keys read as 0, so nothing reports on a fresh install.
	/// </summary>
	void checkAchiv (AchievType type, bool completed) 
	{
		switch (type) 
		{
		case AchievType.COLLECT_ALL_CELLS:
			int collCells = PlayerPrefs.GetInt ("GlobalCollectedCells", 0);
			if (collCells == 642 && !completed) 
			{
				reportAchievement (type);
			}
			break;
		case AchievType.FIRST_DEATH:
			int firstDeath = PlayerPrefs.GetInt ("GlobalDiedTimes", 0);
			if (firstDeath > 0 && !completed) 
			{
				reportAchievement (type);
			}
			break;
		case AchievType.DIE_10:
			int tenDeath = PlayerPrefs.GetInt ("GlobalDiedTimes", 0);
			if (tenDeath >= 10 && !completed) 
			{
				reportAchievement (type);
			}
			break;
		case AchievType.DIE_100:
			int hundredDeath = PlayerPrefs.GetInt ("GlobalDiedTimes", 0);
			if (hundredDeath >= 100 && !completed) 
			{
				reportAchievement (type);
			}
			break;
		case AchievType.DIE_300:
			int threeHundredDeath = PlayerPrefs.GetInt ("GlobalDiedTimes", 0);
			if (threeHundredDeath >= 300 && !completed) 
			{
				Debug.Log ("die 300 times achiev!");
				reportAchievement (type);
			}
			break;
		case AchievType.COMPLETE_WORLD1:
			int world1End = PlayerPrefs.GetInt ("World1End", 0);
			// World and bonus flags count only when the stored value is exactly 1.
			if (world1End == 1 && !completed) 
			{
				reportAchievement (type);
			}
			break;
		case AchievType.COMPLETE_WORLD2:
			int world2End = PlayerPrefs.GetInt ("World2End", 0);
			if (world2End == 1 && !completed) 
			{
				reportAchievement (type);
			}
			break;
		case AchievType.COMPLETE_WORLD3:
			int world3End = PlayerPrefs.GetInt ("World3End", 0);
			if (world3End == 1 && !completed) 
			{
				reportAchievement (type);
			}
			break;
		case AchievType.JUMP_100:
			int jump100Times = PlayerPrefs.GetInt ("jumpsGlobalCount", 0);
			if (jump100Times >= 100 && !completed) 
			{
				reportAchievement (type);
			}
			break;
		case AchievType.JUMP_500:
			int jump500Times = PlayerPrefs.GetInt ("jumpsGlobalCount", 0);
			if (jump500Times >= 500 && !completed) 
			{
				reportAchievement (type);
			}
			break;
		case AchievType.JUMP_1000:
			int jump1000Times = PlayerPrefs.GetInt ("jumpsGlobalCount", 0);
			if (jump1000Times >= 1000 && !completed) 
			{
				reportAchievement (type);
			}
			break;
		case AchievType.COMPLETE_BONUS1:
			int bonus1End = PlayerPrefs.GetInt ("Bonus1Status", 0);
			if (bonus1End == 1 && !completed) 
			{
				reportAchievement (type);
			}
			break;
		case AchievType.COMPLETE_BONUS2:
			int bonus2End = PlayerPrefs.GetInt ("Bonus2Status", 0);
			if (bonus2End == 1 && !completed) 
			{
				reportAchievement (type);
			}
			break;
		case AchievType.COMPLETE_BONUS3:
			int bonus3End = PlayerPrefs.GetInt ("Bonus3Status", 0);
			if (bonus3End == 1 && !completed) 
			{
				reportAchievement (type);
			}
			break;
		case AchievType.FIRST_LEVEL:
			int firstLevel = PlayerPrefs.GetInt ("FirstLevel", 0);
			if (firstLevel == 1 && !completed) 
			{
				reportAchievement (type);
			}

			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Linear search returning the first position whose string equals id, or -1 when none matches.
	/// </summary>
	int getAchivIndex (string id) 
	{
		for (int i = 0; i < achievementsID.Length; i++) 
		{
			if (id.Equals (achievementsID [i])) 
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Translates an AchievType into its index in achievementsID, following the enum's declaration
	/// order; adding a member needs both a matching case here and an array entry.
	/// </summary>
	int getAchievID (AchievType type, int value)
	{
		switch (type) 
		{
		case AchievType.COLLECT_ALL_CELLS:
			return 0;
		case AchievType.FIRST_DEATH:
			return 1;
		case AchievType.DIE_10:
			return 2;
		case AchievType.DIE_100:
			return 3;
		case AchievType.DIE_300:
			return 4;
		case AchievType.COMPLETE_WORLD1:
			return 5;
		case AchievType.COMPLETE_WORLD2:
			return 6;
		case AchievType.COMPLETE_WORLD3:
			return 7;
		case AchievType.JUMP_100:
			return 8;
		case AchievType.JUMP_500:
			return 9;
		case AchievType.JUMP_1000:
			return 10;
		case AchievType.COMPLETE_BONUS1:
			return 11;
		case AchievType.COMPLETE_BONUS2:
			return 12;
		case AchievType.COMPLETE_BONUS3:
			return 13;
		case AchievType.FIRST_LEVEL:
			return 14;
		default:
			return -1;
		}
	}
	
	void Awake () 
	{
		instance = this;
	}
	
	void Start () 
	{
		// Keeps this object alive across scene loads, so the component and its reporting methods
		// outlive the first scene.
		DontDestroyOnLoad (this);
		
		initialize ();	
	}

	void OnApplicationQuit () 
	{
		// Clearing the flag on quit lets the next run try sign-in again.
		socialLoginTry = false;
	}
	
	public void initialize ()
	{
		if (gpActive) 
		{
			// The flag outlives scene loads, so sign-in is tried only once per run, not on every
			// initialize.
			if (!socialLoginTry) 
			{
				socialLoginTry = true;
				tryLog ();
			}

			// Covers a sign-in that already succeeded earlier in the run, since the once-per-run
			// guard above skips tryLog in that case.
			if (isLogged) 
			{				
				tryGetDataFromCenter ();
			}
		}
	}
	
	public void tryLog () 
	{
		// Activate makes Play Games the platform behind Unity's Social API, so it has to run
		// before logIn authenticates through Social.localUser.
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate ();
		logIn ();
		// When Authenticate answers at once, its callback has already loaded achievements, so this
		// check can run loadAchievements a second time. Each pass reports again whatever still
		// qualifies.
		if (isLogged) 
		{
			tryGetDataFromCenter ();
		}
	}
	
	public void logIn ()
	{
		// The lambda runs whenever the platform answers, which may be after logIn has returned,
		// and it is the only place isLogged is set.
		Social.localUser.Authenticate ((bool success) =>
		                               {
			if (success) 
			{
				isLogged = true;
				// A sign-in that answers later loads the earned achievements here.
				tryGetDataFromCenter ();
			} 
			else 
			{
				isLogged = false;
			}
		});
	}

	void tryGetDataFromCenter ()
	{
		loadAchievements ();
	}
	
	/// <summary>
	/// Callback for Social.ReportProgress; it only logs the outcome.
	/// </summary>
	void onAchievement (bool success) 
	{
		if (success) { Console.Log ("Update achievement Success"); }
		else { Console.Log ("Update achievement Fail"); }
	}

	/// <summary>
	/// Unlocks an achievement in full but returns silently before sign-in. An achievement earned
	/// offline is therefore reported only when a later loadAchievements re-checks its counter.
	/// </summary>
	public void reportAchievement (AchievType type) 
	{
		if (!isLogged) 
		{
			return; 		
		}

		reportAchievement (type, 100);
	}
	
	/// <summary>
	/// Looks up the platform ID for type and reports progress 100, which the Social API treats as
	/// completed. This overload checks gpActive but not sign-in.
	/// </summary>
	public void reportAchievement (AchievType type, int value) 
	{
		int index = getAchievID (type, value);

		if (!gpActive) 
		{
			return;
		}
		
		Social.ReportProgress (achievementsID [index], 100, onAchievement);
	}
	
	/// <summary>
	/// Opens the achievements UI, signing in first when needed. If Authenticate answers after
	/// tryLog returns, isLogged is still false here and this call opens nothing.
	/// </summary>
	public void OnShowLeaderBoard () 
	{
			if (!gpActive)
				return;
			if (!isLogged) 
			{
				tryLog ();
			}
			if (isLogged) 
			{
				Social.ShowAchievementsUI ();
			}
	}
	
	/// <summary>
	/// Submits score to the configured leaderboard only when both the stored flag and the
	/// platform's own authenticated state are true; the result is only logged.
	/// </summary>
	public void OnAddScoreToLeaderBoard (int score) 
	{
			if (!gpActive)
				return;
			if (isLogged) 
			{
				if (Social.localUser.authenticated)
				{
					Social.ReportScore (score, leaderboard, (bool success) => 
					                    {
						if (success) 
						{Console.Log("Update Score Success"); }
						else 
						{Console.Log("Update Score Fail"); }
					});
				}
			}	
	}
}
