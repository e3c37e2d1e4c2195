using System;

namespace Cloud
{
    /// <summary>
    /// The parameter of cloud script ReportHacker: the reported player's name and what they did.
    /// </summary>
    [Serializable]
    public class ReportHackerRequest
    {
        public string reportedUser;
        public string description;
    }
}
