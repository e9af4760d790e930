/*
 * Static helpers used by gameplay and UI code, mostly thin wrappers over Unity's Random, Physics
 * and LineRenderer APIs, BinaryFormatter and string routines. The player-name helpers split a full
 * name PF_PlayerData.playerNameTrailerSize characters from its end, so their two results together
 * rebuild the full name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using UnityEngine;


public static partial class Utils
{
    public static Vector3 RandomVectorInBox(float range, float offset = 0.0f)
    {
        // Each axis is drawn independently from the range offset to range + offset. For example,
        // range 2 with offset -1 gives a point in the cube from -1 to 1.
        return new Vector3(UnityEngine.Random.Range(offset, range + offset),
            UnityEngine.Random.Range(offset, range + offset),
            UnityEngine.Random.Range(offset, range + offset));
    }


    public static RaycastHit CurrentScreenHit(Vector3 position)
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(position);
        // The bool result is ignored. When nothing is hit, hit stays at its default and its
        // collider is null, so callers must check for that.
        Physics.Raycast(ray, out hit);

        return hit;
    }

    /// <summary>
    /// Each call creates an object and a new Material, and both are destroyed after duration
    /// seconds.
    /// </summary>
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0.1f)
    {
        GameObject myLine = new GameObject();
        myLine.transform.position = start;
        myLine.AddComponent<LineRenderer>();
        LineRenderer lr = myLine.GetComponent<LineRenderer>();
        lr.material = new Material(Shader.Find("Particles/Alpha Blended Premultiply"));
        lr.SetColors(color, color);
        lr.SetWidth(0.1f, 0.1f);
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);
        GameObject.Destroy(myLine, duration);
        GameObject.Destroy(lr.material, duration);
    }


    public static byte[] ObjectToByteArray(UnityEngine.Object obj)
    {
        // A null object yields null rather than an exception.
        if (obj == null)
            return null;
        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream ms = new MemoryStream();
        bf.Serialize(ms, obj);

        return ms.ToArray();
    }

    /// <summary>
    /// Unity Object serilazitions has a very limited grammar so if appropiette
    /// Use object.ToString() instead. PS ToString needs to be overriden
    /// </summary>
    public static UnityEngine.Object ByteArrayToObject(byte[] arrBytes)
    {
        var memStream = new MemoryStream();
        var binForm = new BinaryFormatter();
        memStream.Write(arrBytes, 0, arrBytes.Length);
        // The stream is rewound after writing so Deserialize reads from the first byte rather than
        // from the end.
        memStream.Seek(0, SeekOrigin.Begin);
        // The cast throws if the bytes hold a non-Unity object, and a null arrBytes already fails
        // on its Length.
        var obj = (UnityEngine.Object)binForm.Deserialize(memStream);

        return obj;
    }

    public static string fixedLength(string input, int length)
    {
        if (input.Length > length)
        {
            // With a length of 4, "abcdef" becomes "abcd" and "ab" becomes "ab" followed by two
            // spaces. A null input throws.
            return input.Substring(0, length);
        }
        else
        {
            return input.PadRight(length, ' ');
        }
    }

    public static void UnpackStringToIntArray(string stringToUnpack, ref int[] array, char splitCharacter = ',')
    {
        // The array reference is replaced rather than filled. "4,5,6" gives [4,5,6], while an
        // empty or non-numeric piece makes int.Parse throw.
        array = stringToUnpack.Split(splitCharacter).Select(int.Parse).ToArray();
    }

    public static Vector3 GetTarget(List<GameObject> targetList, bool isTargetPositionRandomized = false, float randomizedPositionRadius = 2.0f)
    {
        // first select target
        int randomTargetIndex = UnityEngine.Random.Range(0, targetList.Count);
        // The int overload of Range excludes its upper bound, so the index runs from 0 to Count-1,
        // and an empty list fails here. Each entry needs a Renderer, and the center of its bounds
        // is the point used.
        Vector3 targetPosition = targetList[randomTargetIndex].GetComponent<Renderer>().bounds.center;

        if (isTargetPositionRandomized)
        {
            // then select random spot around target position
            RandomizeTargetPosition(ref targetPosition, randomizedPositionRadius);
        }

        return targetPosition;
    }

    public static string GetPlayerName(string fullName)
    {
        // The length must exceed the trailer size. With a size of 4, "Alice1234" gives "Alice",
        // while a name of four or fewer characters gives null.
        if(fullName != null && fullName.Length > PF_PlayerData.playerNameTrailerSize)
        {
            return fullName.Substring(0, fullName.Length - PF_PlayerData.playerNameTrailerSize);
        }

        return null;

    }

    public static string GetPlayerNameTrailer(string fullName)
    {
        if (fullName != null && fullName.Length > PF_PlayerData.playerNameTrailerSize)
        {
            // This takes the last trailer-size characters, so with a size of 4, "Alice1234" gives
            // "1234".
            return fullName.Substring(fullName.Length - PF_PlayerData.playerNameTrailerSize, PF_PlayerData.playerNameTrailerSize);
        }

        return null;

    }
}
