namespace BelreNia
{
    public class TopicField
    {
        /// <summary>
        /// Contract in question
        /// </summary>
        public string Symbol { get; set; }

        public string FuncName { get; set; }

        /// <summary>
        /// Link status
        /// </summary>
        public LinkType Status { get; set; }

        /// <summary>
        /// Link status enum
        /// </summary>
        public enum LinkType
        { Successful = 0, OverQuota, NAAccess, NAConnection }
        /// <summary>
        /// Indexed by (int)LinkType, so the entries must stay in enum order. Successful shows
        /// "Loading..." until data arrives.
        /// </summary>
        public static readonly string[] LinkMsg = { "Loading...", "Over Quota", "N/A Access", "N/A Connection" };
    }
}
