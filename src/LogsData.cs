/*
 * Hands out entries in order, advancing logindex. Once the data is used up, it returns a fixed
 * type-0 fallback entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class LogsData : MonoBehaviour
{
    public int logindex;
    public List<string> data = new List<string>();

    public string Getlog()
    {
        if (logindex < data.Count)
        {
            logindex++;
            return data[logindex - 1];
        }

        return "0$" + "已经到达时间的尽头头头头";
    }
}
