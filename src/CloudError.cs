/*
 * Plain record pairing a numeric error code with its text.
 */
using UnityEngine;

public class CloudError {
	public CloudError ()
	{
	}
	public int Code{ get; set;}
	public string Info{ get; set;}
		
}
