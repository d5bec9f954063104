// Stand-in for the GameGrind achievement journal: achievements the host registers, with a goal and
// progress; Increment, SetValue, Save and Load through PlayerPrefs; completing one logs it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameGrind
{
    [Serializable]
    public class Achievement
    {
        public string title;
        public int goal = 1;
        public int progress;
        public bool completed;
    }

    [Serializable]
    public class JournalSaveData
    {
        public List<Achievement> achievements = new List<Achievement>();
    }

    public static class Journal
    {
        private const string SaveKey = "GameGrindJournal";

        public static List<Achievement> achievementMaster = new List<Achievement>();

        public static void Increment(string title, int amount)
        {
            var achievement = Find(title);
            if (achievement != null)
            {
                Progress(achievement, achievement.progress + amount);
            }
        }

        /// <summary>
        /// Sets the progress to value; with onlyIfHigher a lower value leaves it as it is.
        /// </summary>
        public static void SetValue(string title, int value, bool checkCompletion, bool onlyIfHigher)
        {
            var achievement = Find(title);
            if (achievement == null || (onlyIfHigher && value <= achievement.progress))
            {
                return;
            }
            achievement.progress = value;
            if (checkCompletion)
            {
                Progress(achievement, value);
            }
        }

        public static void Save()
        {
            var data = new JournalSaveData { achievements = achievementMaster };
            PlayerPrefs.SetString(SaveKey, JsonUtility.ToJson(data));
        }

        public static void Load()
        {
            var json = PlayerPrefs.GetString(SaveKey);
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            var data = JsonUtility.FromJson<JournalSaveData>(json);
            foreach (var saved in data.achievements)
            {
                var achievement = Find(saved.title);
                if (achievement != null)
                {
                    achievement.progress = saved.progress;
                    achievement.completed = saved.completed;
                }
            }
        }

        private static Achievement Find(string title) => achievementMaster.FirstOrDefault(a => a.title == title);

        private static void Progress(Achievement achievement, int value)
        {
            achievement.progress = value;
            if (!achievement.completed && achievement.progress >= achievement.goal)
            {
                achievement.completed = true;
                Debug.Log("Achievement completed: " + achievement.title);
            }
        }
    }
}
