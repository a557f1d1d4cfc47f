using System.ServiceModel;

namespace NAVRTCLoadBalancer
{
}
