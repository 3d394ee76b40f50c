/*
 * Holds a meeting's key points as plain strings plus the related action models. Neither list is
 * created here, so both start null.
 */
using System.Collections.Generic;
using ActivityManager.Core.Models.Actions;

namespace ActivityManager.Core.Models.MeetingKeypoints
{
    public class KeyPoints
    {
        public List<string> Points { get; set; }
        public List<ActionModel> Actions { get; set; }
    }
}
