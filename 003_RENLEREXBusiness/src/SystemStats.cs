/*
 * Holds system-wide and unassigned counts as public integer fields that start at zero; Reset sets
 * all ten back to zero so the same object can be refilled.
 */
namespace RENLEREX.Business
{
    public class SystemStats
    {
        public int SystemSS = 0;
        public int SystemStaticWS = 0;
        public int SystemDynamicWS = 0;
        public int SystemAgents = 0;
        /// <summary>
        /// Nothing here derives the totals from the static and dynamic counts; whatever code fills
        /// the object sets them.
        /// </summary>
        public int SystemTotalWS = 0;

        public int UnassignedSS = 0;
        public int UnassignedStaticWS = 0;
        public int UnassignedDynamicWS = 0;
        public int UnassignedAgents = 0;
        public int UnassignedTotalWS = 0;

        public void Reset()
        {
            this.SystemAgents = 0;
            this.SystemSS = 0;
            this.SystemStaticWS = 0;
            this.SystemDynamicWS = 0;
            this.SystemTotalWS = 0;

            this.UnassignedAgents = 0;
            this.UnassignedSS = 0;
            this.UnassignedStaticWS = 0;
            this.UnassignedDynamicWS = 0;
            this.UnassignedTotalWS = 0;
        }
    }
}
