/*
 * Animates a map decoration as the "camera3DAnchor" object moves along its local z axis. Awake
 * records how far along z the object sits from the anchor. Each LateUpdate that sees the anchor's
 * z change turns the current offset into a ratio using distances from
 * DataManager.Instance.m_const. Depending on m_type, it then flips a CustomMesh, rotates and
 * shades or fades MeshAtlas children, slides the object, or scales it. Offsets outside the
 * per-type window are ignored, leaving the last look in place.
 */
using UnityEngine;

public class FlipMap : MonoBehaviour
{
    public FlipMapType m_type;
    public static float FLIP_NEAR = -300;
    public static float ROT_NEAR = -100;  //旋转开始的n
    public static float ROT_FAR = -50;
    /// <summary>
    /// Shared by every FlipMap and looked up by name in the first Awake, so that object must exist
    /// by then.
    /// </summary>
    static Transform m_cameraTarget;
    public Vector3 m_moveOffset = new Vector3(-100, 0, 0);
    public Vector2 m_moveSpaceOffset = Vector2.zero;
    public bool m_useForWp = true;
    /// <summary>
    /// Initial offset plus how far the anchor has moved since Awake: anchor at 0 and object at -200
    /// give 200, and moving the anchor to 50 gives 250.
    /// </summary>
    private float CurrentOffset
    {
        get
        {
            return m_cameraTarget.localPosition.z - m_initTargetZ + m_initOffset;
        }
    }
    private float m_initOffset;
    private float m_initTargetZ;
    private float m_lastTargetZ;
    private Vector3 m_initScale;

    /// <summary>
    /// Replaces the base scale that changeScale multiplies; for scale-type maps Awake first sets it
    /// from the current local scale.
    /// </summary>
    public void setInitScale(Vector3 v)
    {
        m_initScale = v;
    }

    public void Awake()
    {
        if (m_cameraTarget == null)
        {
            m_cameraTarget = GameObject.Find("camera3DAnchor").transform;
        }
        m_tran = transform;
        Vector3 m_oriPos = m_tran.position;
        // Brought into the anchor's parent space, so its z compares directly with the anchor's
        // localPosition.
        m_oriPos = m_cameraTarget.parent.InverseTransformPoint(m_oriPos);
        m_initTargetZ = m_cameraTarget.localPosition.z;
        m_initOffset = m_initTargetZ - m_oriPos.z;
        m_lastTargetZ = m_cameraTarget.localPosition.z;
        m_initPos = m_tran.localPosition;

        if (m_type == FlipMapType.flip)
        {
            m_customMesh = GetComponent<CustomMesh>();
        }
        else if (m_type == FlipMapType.rotate || m_type == FlipMapType.alpha)
        {
            m_meshAtlas = GetComponentsInChildren<MeshAtlas>();
        }
        else if (m_type == FlipMapType.scale)
        {
            m_initScale = m_tran.localScale;
        }
    }
    private CustomMesh m_customMesh;

    private MeshAtlas[] m_meshAtlas;

    void Start()
    {
        
    }

    private Transform m_tran;
    private Vector3 m_initPos;

    void LateUpdate()
    {
        // Only rotate and alpha types hold an array here; it is fetched again while empty, so
        // MeshAtlas children added after Awake are picked up.
        if (m_meshAtlas != null && m_meshAtlas.Length == 0)
        {
            m_meshAtlas = GetComponentsInChildren<MeshAtlas>();
        }
        // Work happens only on frames where the anchor's z has changed since the last seen value.
        if (m_lastTargetZ != m_cameraTarget.localPosition.z)
        {
            m_lastTargetZ = m_cameraTarget.localPosition.z;
            float distance = CurrentOffset;
            if (m_type == FlipMapType.flip)
            {
                // Flip reacts for offsets above -330 up to 550; the other types stop at 250.
                if (distance <= -330 || distance > 550)
                {
                    return;
                }
                float changeAngle = (distance - DataManager.Instance.m_const.m_flipNear) / DataManager.Instance.m_const.m_mapSize;
                m_customMesh.changeAngle(changeAngle);
            }
            else if (m_type == FlipMapType.rotate)
            {
                if (distance <= -330 || distance > 250)
                {
                    return;
                }
                float rotateAngle = (distance - DataManager.Instance.m_const.m_rotNear) / DataManager.Instance.m_const.RotSpace;
                changeMeshAtlas(rotateAngle);
            }
            else if (m_type == FlipMapType.alpha)
            {
                if (distance <= -330 || distance > 250)
                {
                    return;
                }
                float rotateAngle = (distance - DataManager.Instance.m_const.m_rotNear) / DataManager.Instance.m_const.RotSpace;
                changeMeshAtlasAlpha(rotateAngle);
            }
            else if (m_type == FlipMapType.move)
            {
                if(distance<= -330 || distance > 250)
                {
                    return;
                }
                float nearDis = DataManager.Instance.m_const.m_moveNear + m_moveSpaceOffset.x;
                float farDis = DataManager.Instance.m_const.m_moveFar + m_moveSpaceOffset.y;
                // With near 0, far 100 and offset 25 the rate is 0.25, and changeMove then applies
                // 0.75 of m_moveOffset.
                float rate = (distance - nearDis) / (farDis - nearDis);
                changeMove(rate);
            }
            else if (m_type == FlipMapType.scale)
            {
                if (distance <= -330 || distance > 250)
                {
                    return;
                }
                float rotateAngle = (distance - DataManager.Instance.m_const.m_scaleNear) / DataManager.Instance.m_const.ScaleSpace;
                changeScale(rotateAngle);
            }
        }
    }

    /// <summary>
    /// 根据比例缩放
    /// </summary>
    /// <param name="f"></param>
    private void changeScale(float f)
    {
        // Clamped to 0..1, and any value at or below m_scaleLimit snaps to zero scale.
        f = Mathf.Clamp(f, 0f, 1f);
        if (f <= DataManager.Instance.m_const.m_scaleLimit)
        {
            f = 0;
        }
        m_tran.localScale = m_initScale * f;
    }

    /// <summary>
    /// 根据比例改变位置
    /// </summary>
    /// <param name="f"></param>
    private void changeMove(float f)
    {
        // Inverted, so the full offset applies at the near distance and none at the far distance.
        f = Mathf.Clamp(1 - f, 0f, 1f);
        Vector3 nPos = m_initPos + f * m_moveOffset;
        m_tran.localPosition = nPos;
    }


    /// <summary>
    /// 改变alpha
    /// </summary>
    /// <param name="af"></param>
    private void changeMeshAtlasAlpha(float af)
    {
        // af is not clamped here; it goes straight into the tint's alpha.
        Color c = Color.white;
        c.a = af;
        for (int i = 0; i < m_meshAtlas.Length; i++)
        {
            m_meshAtlas[i].colorTintState = Tinting.Constant;
            m_meshAtlas[i].color = c;
        }
    }

    private void changeMeshAtlas(float rf)
    {

        if (m_meshAtlas != null)
        {
            // Brightness runs from 0.5 at rf 0 to 1 at rf 1; Mathf.Lerp clamps rf, so the x tilt
            // stays between -80 and 45 degrees while y and z are kept.
            Color c = Color.white * (0.5f + rf / 2f);
            c.a = 1;
            for (int i = 0; i < m_meshAtlas.Length; i++)
            {
                m_meshAtlas[i].colorTintState = Tinting.Constant;
                m_meshAtlas[i].color = c;
            }
        }
        Quaternion rot = m_tran.localRotation;
        Vector3 angle = rot.eulerAngles;
        angle.x = Mathf.Lerp(-80, 45, rf);
        rot = Quaternion.Euler(angle);
        m_tran.localRotation = rot;
    }
}
