// Stands in for the iTween animation library: ShakePosition does nothing (there is no screen to
// shake); Hash builds its argument table.
using System;
using System.Collections;
using UnityEngine;

public static class iTween
{
    public static void ShakePosition(GameObject target, Hashtable args)
    {
    }

    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0) throw new ArgumentException("iTween.Hash needs name/value pairs");
        Hashtable table = new Hashtable();
        for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }
}
