/*
 * One log row. Its text carries a type and a message, and the type picks the visible block and the
 * tip position. Each physics step eases the row toward a height set by its list index, and the row
 * destroys itself once the Delete animation is nearly done.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class Log : MonoBehaviour
{
    public List<GameObject> Blocks = new List<GameObject>();
    public Animator LogAnim;
    public Text text;
    public Transform Tip;
    public int logType;
    private int index;

    void FixedUpdate()
    {
        AnimatorStateInfo LogAnimState = LogAnim.GetCurrentAnimatorStateInfo(0);

        if (LogAnimState.IsName("Delete") && LogAnimState.normalizedTime >= 0.9f)
        {
            Destroy(gameObject);
        }

        // The row moves half the remaining distance each step. Index 0 targets y=360, index 1
        // targets y=600, and index -1 after removal targets 120.
        float position_y = Mathf.Lerp(transform.localPosition.y, 240 * index + 360, 0.5f);
        transform.localPosition = new Vector3(0, position_y, 0);
    }

    public void Error()
    {
        LogAnim.Play("Error", 0, 0.0f);
    }

    public void Delete()
    {
        LogAnim.Play("Delete", 0, 0.0f);
    }

    public void SetListIndex(int index)
    {
        this.index = index;
    }

    void SetLogType(int logType)
    {
        this.logType = logType;

        for (int i = 0; i < Blocks.Count; i++)
        {
            if (i == logType)
            {
                Blocks[i].SetActive(true);
            }
            else
            {
                Blocks[i].SetActive(false);
            }
        }

        // Type 0 puts the tip at x=-405, type 1 at -135, and type 2 at 135.
        Tip.localPosition = new Vector3(270*logType - 405, 0, 0);
    }

    public void SetLogText(string logtext)
    {
        // Expects the form type$text, and int.Parse throws if the type part is not numeric.
        string[] s = logtext.Split('$');
        SetLogType(int.Parse(s[0]));
        text.text = s[1];
    }
}
