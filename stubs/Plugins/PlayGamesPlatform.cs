// A stand-in for the Play Games plug-in (see README.md): the games service is not rebuilt; a local
// player signs in, and reports are kept in memory and answered through their callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get { return instance ??= new PlayGamesPlatform(); } }

        /// <summary>Makes the service the platform behind Social; a host that was reset gets a fresh one.</summary>
        public static PlayGamesPlatform Activate()
        {
            if (Social.Active != instance) instance = new PlayGamesPlatform();
            Social.Active = Instance;
            return Instance;
        }

        readonly LocalPlayer player = new LocalPlayer();

        public int SignIns { get { return player.signIns; } }
        public Dictionary<string, double> Progress { get; } = new Dictionary<string, double>();
        public Dictionary<string, long> Scores { get; } = new Dictionary<string, long>();
        public int AchievementsUIShown { get; private set; }

        public ILocalUser localUser { get { return player; } }

        /// <summary>Set by the host: sign-in answers only on AnswerSignIn, as the service answers over the network.</summary>
        public bool SignInAnswersLater { get { return player.answerLater; } set { player.answerLater = value; } }

        public void AnswerSignIn() { player.Answer(); }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Progress[achievementID] = progress;
            callback?.Invoke(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Scores[board] = score;
            callback?.Invoke(true);
        }

        public void ShowAchievementsUI() { AchievementsUIShown++; }

        class LocalPlayer : ILocalUser
        {
            internal int signIns;
            internal bool answerLater;
            Action<bool> pending;

            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                signIns++;
                pending = callback;
                if (!answerLater) Answer();
            }

            internal void Answer()
            {
                Action<bool> callback = pending;
                pending = null;
                authenticated = true;
                callback?.Invoke(true);
            }
        }
    }
}
