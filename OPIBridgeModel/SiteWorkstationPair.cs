/*
 * Pairs an OPI site id with a workstation number.
 */
namespace OPIBridge.Model
{
    public class SiteWorkstationPair
    {
        public string OPISiteId { get; set; }
        public string WorkstationNumber { get; set; }
    }
}
