/*
 * Draws a line from a mouse press point through nearby targets to the cursor. A press drops a
 * sphere at the cursor's world point and clones linemodel to get a new LineRenderer. While the
 * button is held, the first unvisited target within 1 unit is appended as a vertex, and the last
 * vertex follows the cursor. Release forgets the current line and the visited targets.
 */
using UnityEngine;
using System.Collections.Generic;
public class Test : MonoBehaviour {
    public GameObject linemodel;

    public GameObject[] targets;
    public Camera mCamera;
    
    public LineRenderer mCurrentLine;
    Dictionary<Vector3, bool> lined=new Dictionary<Vector3, bool>();
    int lined_count = 0;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetMouseButtonDown(0))
        {
            
            // The z of 10 sets how far in front of the camera the screen point is converted.
            Vector3 p = mCamera.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 10));
            Debug.Log(p.ToString());
            
            GameObject target = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            target.transform.position = p;

            GameObject line = (GameObject)Instantiate(linemodel);
            mCurrentLine = line.GetComponent<LineRenderer>();
            
            lined_count++;
            Debug.Log(lined_count);
            mCurrentLine.SetPosition(0, p);
            // A count of 1 gives two vertices: vertex 0 is the press point and vertex 1 is the
            // moving tail.
            mCurrentLine.SetVertexCount(lined_count + 1);
            return;
        }
        else if(Input.GetMouseButtonUp(0))
        {
            mCurrentLine = null;
            lined.Clear();
            lined_count = 0;
            Debug.Log(lined_count);
        }

        if (Input.GetMouseButton(0))
        {
            if (mCurrentLine == null)
                return;

            Vector3 p = mCamera.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 10));
            bool a = false;
            for (int i = 0; i < targets.Length; i++)
            {
                if(lined.ContainsKey(targets[i].transform.position))
                    continue;
                
                if (Vector3.Distance(targets[i].transform.position, p) < 1)
                {
                    
                    lined.Add(targets[i].transform.position, true);
                    lined_count++;
                    Debug.Log(lined_count);
                    mCurrentLine.SetVertexCount(lined_count + 1);
                    // For example, at the first target hit the count becomes 2 and there are 3
                    // vertices: index 1 holds the target and index 2 the cursor. The break allows
                    // only one new target per frame.
                    mCurrentLine.SetPosition(lined_count - 1, targets[i].transform.position);
                    break;
                }
            }
            mCurrentLine.SetPosition(lined_count, p);
        }
	}

}
