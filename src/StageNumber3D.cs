using UnityEngine;

/// <summary>
/// The number on a 3D stage button: one MeshAtlas child "Digit{i}" per figure, centred on this
/// object. Missing digits are made on first use; unused ones are hidden.
/// </summary>
public class StageNumber3D : MonoBehaviour
{
    public float m_digitSpace = 0.6f;

    public void SetStageNumber(int number)
    {
        string figures = number.ToString();
        for (int i = 0; i < figures.Length; i++)
        {
            Transform digit = transform.Find("Digit" + i);
            if (digit == null)
            {
                digit = new GameObject("Digit" + i).transform;
                digit.parent = transform;
                digit.localScale = Vector3.one;
                digit.gameObject.AddComponent<MeshAtlas>();
            }
            digit.gameObject.SetActive(true);
            digit.localPosition = new Vector3((i - (figures.Length - 1) * 0.5f) * m_digitSpace, 0, 0);
            digit.GetComponent<MeshAtlas>().spriteName = "MapDigi_" + figures[i];
        }
        for (int i = figures.Length; transform.Find("Digit" + i) != null; i++)
        {
            transform.Find("Digit" + i).gameObject.SetActive(false);
        }
    }
}
