/*
 * Rotates the object by m_ang degrees around z every m_time seconds of unscaled time, so it keeps
 * turning while time is paused.
 */
using UnityEngine;

public class LoadingAnim : MonoBehaviour {

    public float m_time;
    public float m_ang;
    private float m_count;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        m_count+=Time.unscaledDeltaTime;
        if(m_count>=m_time)
        {
            // Subtracting keeps the leftover: with m_time at 0.1, a count of 0.13 carries 0.03
            // into the next step.
            m_count-=m_time;
            Vector3 rotVec=transform.localRotation.eulerAngles;
            rotVec.z+=m_ang;
            if(rotVec.z>=360.0f)
            {
                rotVec.z-=360.0f;
            }
            else if(rotVec.z<=-360.0f)
            {
                rotVec.z+=360.0f;
            }


            transform.localRotation = Quaternion.Euler(rotVec);
        }

	}
}
