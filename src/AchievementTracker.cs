using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;

namespace PlatformSpecific
{
    /// <summary>
    /// For each achievement, the last progress ratio (0 to 1) that each achievement provider
    /// accepted, so progress is only sent again when it has grown. Saved as
    /// {"achievementId": {"providerName": "0.4", ...}, ...}.
    /// </summary>
    public class AchievementTracker
    {
        /// <summary>
        /// Ratios per provider for one achievement; a provider with nothing recorded reads 0.
        /// </summary>
        public class AchievementProgress
        {
            private Dictionary<string, float> _SubmittedRatios = new Dictionary<string, float>();

            public float GetSubmittedRatio(string inProviderName)
            {
                float ratio = 0f;
                _SubmittedRatios.TryGetValue(inProviderName, out ratio);
                return ratio;
            }

            public void RecordSubmittedRatio(string inProviderName, float inRatio)
            {
                _SubmittedRatios[inProviderName] = inRatio;
            }

            internal void LoadFromJSON(JSONClass inJSON)
            {
                foreach (KeyValuePair<string, JSONNode> keyVal in inJSON)
                {
                    _SubmittedRatios[keyVal.Key] = keyVal.Value.AsFloat;
                }
            }

            internal JSONClass GetAsJSON()
            {
                JSONClass json = new JSONClass();
                foreach (KeyValuePair<string, float> entry in _SubmittedRatios)
                {
                    json[entry.Key] = entry.Value.ToString(CultureInfo.InvariantCulture);
                }
                return json;
            }
        }

        private Dictionary<string, AchievementProgress> _Progress = new Dictionary<string, AchievementProgress>();

        public AchievementTracker()
        {
        }

        public AchievementTracker(JSONClass inJSON)
        {
            foreach (KeyValuePair<string, JSONNode> keyVal in inJSON)
            {
                JSONClass progressJSON = keyVal.Value.AsObject;
                if (progressJSON != null)
                {
                    GetAchievementProgress(keyVal.Key).LoadFromJSON(progressJSON);
                }
            }
        }

        /// <summary>
        /// Creates an empty record the first time an achievement is asked for.
        /// </summary>
        public AchievementProgress GetAchievementProgress(string inAchievementId)
        {
            AchievementProgress progress;
            if (!_Progress.TryGetValue(inAchievementId, out progress))
            {
                progress = new AchievementProgress();
                _Progress[inAchievementId] = progress;
            }
            return progress;
        }

        public JSONClass GetAsJSON()
        {
            JSONClass json = new JSONClass();
            foreach (KeyValuePair<string, AchievementProgress> entry in _Progress)
            {
                json[entry.Key] = entry.Value.GetAsJSON();
            }
            return json;
        }
    }
}
