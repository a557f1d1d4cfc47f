/*
 * Entry point that registers one LoadBalancerService with the Windows service control manager,
 * which blocks in ServiceBase.Run.
 */
using System.ServiceProcess;

namespace NAVRTCLoadBalancer
{
    static class LoadBalancer
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
			{
				new LoadBalancerService()
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}
