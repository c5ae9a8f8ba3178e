/*
 * Moves a sprite with the device tilt. Each frame the accelerometer reading is scaled to an
 * offset, the sprite eases toward it, and the result is clamped to plus or minus Width
 * horizontally and plus or minus Up vertically.
 */
using UnityEngine;

public class MoveWithGravity : MonoBehaviour 
{
	public bool bInvert = false;
	public float MoveSpeed = 100;
	public float Width = 100;
	public float Up = 100;
	public float Down = 100;
	public bool bScale = true;

	// Use this for initialization
	void Start () 
	{
		if( bScale )
		{
			UISprite sprite = GetComponent<UISprite>();
			if( sprite != null )
			{
				// Growing the sprite by Width on each side and by Up plus Down in height gives it
				// extra margin to slide into.
				sprite.width = sprite.width + (int)Width * 2;
				sprite.height = sprite.height + (int)( Up + Down );
			}
		}

		float lx = Input.acceleration.x * Width;
		float ly = Input.acceleration.y * Up;

		if( lx > Width )
			lx = Width;
		if( lx < -Width )
			lx = -Width;
		if( ly > Up )
			ly = Up;
		if( ly < -Up )
			ly = -Up;

		transform.localPosition = new Vector3( lx, ly, transform.localPosition.z );
	}
	
	// Update is called once per frame
	void Update () 
	{
		float lx = Input.acceleration.x * Width;
		float ly = Input.acceleration.y * Up;

		if( bInvert )
		{
			lx = -lx;
			ly = -ly;
		}

		// Lerping by deltaTime*10 closes part of the gap each frame, about a sixth at 60 fps. For
		// example, acceleration.x of 0.5 with Width 100 aims at -50.
		float fx = Mathf.Lerp( transform.localPosition.x, -lx, Time.deltaTime * 10 );
		float fy = Mathf.Lerp( transform.localPosition.y, -ly, Time.deltaTime * 10 );

		if( fx > Width )
			fx = Width;
		if( fx < -Width )
			fx = -Width;
		if( fy > Up )
			fy = Up;
		if( fy < -Up )
			fy = -Up;

		transform.localPosition = new Vector3( fx, fy, transform.localPosition.z );
	}
}
