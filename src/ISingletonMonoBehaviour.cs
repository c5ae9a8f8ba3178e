using UnityEngine;

// An interface for a component to be implemented as a singleton. 
//
internal interface ISingletonMonoBehaviour {
	// Whether the instance of this component is the member of the singleton object. 
	// If false, it means the component is attached to other GameObject and planned to be destroyed.  
	bool isSingletonObject { get; }
}
