// Stand-in for the iTween plug-in (tweens driven by a hash of arguments): plain, with no motion
// over time. ScaleTo applies the end scale at once; ShakePosition leaves the object where it is
// (where a shake ends). Each then sends the "oncomplete" message, if the hash names one, at once
// through SendMessage to "oncompletetarget" (or the tweened object) with "oncompleteparams".
using System;
using System.Collections;
using UnityEngine;

public class iTween
{
    /// <summary>Builds the argument hash from name, value pairs.</summary>
    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0) throw new ArgumentException("Hash requires an even number of arguments!");
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2) table.Add(args[i], args[i + 1]);
        return table;
    }

    /// <summary>Sets the local scale's "x", "y" and "z" given in the hash (or "scale", a Vector3 or Transform).</summary>
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Vector3 scale = target.transform.localScale;
        if (args.Contains("scale"))
        {
            object s = args["scale"];
            if (s is Transform) scale = ((Transform)s).localScale;
            else if (s is Vector3) scale = (Vector3)s;
        }
        if (args.Contains("x")) scale.x = Convert.ToSingle(args["x"]);
        if (args.Contains("y")) scale.y = Convert.ToSingle(args["y"]);
        if (args.Contains("z")) scale.z = Convert.ToSingle(args["z"]);
        target.transform.localScale = scale;
        Complete(target, args);
    }

    /// <summary>A shake ends where it began, so the position is left as it is.</summary>
    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Complete(target, args);
    }

    private static void Complete(GameObject target, Hashtable args)
    {
        string method = args["oncomplete"] as string;
        if (string.IsNullOrEmpty(method)) return;
        GameObject receiver = args["oncompletetarget"] as GameObject ?? target;
        if (receiver != null) receiver.SendMessage(method, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
    }
}
