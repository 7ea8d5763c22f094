/*
 * Draws a closed outline through child LineRenderers, each running from its own position to the
 * next child's, with the last returning to the first. Update refreshes the ends every frame so the
 * outline follows moving children.
 */
using UnityEngine;

public class BigShapeLaser : MonoBehaviour
{
    private Transform myTransform;
    private LineRenderer[] lines;
    private bool offset;
    private Vector3 offsetAmount;
    private float depth;

    void Awake()
    {
        myTransform = transform;
        lines = GetComponentsInChildren<LineRenderer>();
        SetPositions();
        for (int i = 0; i < lines.Length; i++)
        {
            lines[i].SetColors(Color.white, Color.white);
            // Each line child must also carry a SpriteRenderer, which is set white along with the
            // line.
            lines[i].GetComponent<SpriteRenderer>().color = Color.white;
        }
        depth = transform.position.z;
    }

    void Update()
    {
        SetPositions();
    }

    private void SetPositions()
    {
        for (int i = 0; i < lines.Length; i++)
        {
            Vector3 start = lines[i].transform.position;
            Vector3 end = GetTargetPos(i);
            lines[i].SetPosition(0, start);
            lines[i].SetPosition(1, end);
        }
    }

    private Vector3 GetTargetPos(int index)
    {
        // With three lines this draws 0 to 1, 1 to 2 and 2 to 0.
        if (index < lines.Length - 1)
        {
            return lines[index + 1].transform.position;
        }
        else 
        {
            return lines[0].transform.position;
        }
    }
}
