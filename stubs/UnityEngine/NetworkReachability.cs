// Stand-in for UnityEngine.NetworkReachability (the type of Application.internetReachability).
namespace UnityEngine {

public enum NetworkReachability {
	NotReachable,
	ReachableViaCarrierDataNetwork,
	ReachableViaLocalAreaNetwork
}

}
