/*
 * Holds an ordered list of tactic names read from the front; the last name is never removed, so it
 * comes back on every later call. Clone gives an independent copy, and GenMoreTactic a copy of
 * another list's tail.
 */
using System;
using System.Collections.Generic;

public class TacticList
{
    private List<string> data = new List<string>();

    public TacticList()
    {

    }

    public TacticList Clone()
    {
        TacticList t = new TacticList();
        t.data = new List<string>();
        t.data.AddRange(data);
        return t;
    }

    public void Add(string t)
    {
        data.Add(t);
    }

    public string NextTactic()
    {
        if (data.Count == 0) return null;
        string d = data[0];
        // A list of A then B yields A, then B on every call after.
        if (data.Count > 1)
        {
            data.RemoveAt(0);
        }
        return d;
    }

    public int GetTacticCount()
    {
        if (data != null)
        {
            return data.Count;
        }
        else
        {
            return 0;
        }
    }

    public void GenMoreTactic(TacticList source, int count)
    {
        data.Clear();
        // n is the smaller of count and the source size: A, B, C with count 2 gives B, C.
        int n = count;
        if (source.data.Count < count)
        {
            n = source.data.Count;
        }
        for (int i = source.data.Count - n; i < source.data.Count; ++i)
        {
            data.Add(source.data[i]);
        }
    }

    public override string ToString()
    {
        string s = string.Empty;
        for (int i = 0; i < data.Count; ++i)
        {
            s = s + data[i].Replace("TestTactic", string.Empty) + ",";
        }
        s = s.TrimEnd(',');
        return s;
    }
}
