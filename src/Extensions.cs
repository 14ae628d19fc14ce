/*
 * Value helpers that return modified copies of colors and vectors and format integers as groups of
 * three digits separated by spaces.
 */
using UnityEngine;

public static class Extensions
{
    public static Color WithAlpha(this Color baseColor, float alpha) {
        var cl = baseColor;
        cl.a = alpha;
        return cl;
    }

    public static string Formatted(this int num)
    {
        string str = num.ToString();
        // The first group takes the leftover one to three digits: for 1234567 the length is 7 and
        // (7+2)%3+1 = 1, which gives "1 234 567".
        var result = str.Substring(0, (str.Length + 2) % 3 + 1);
        for (int i = (str.Length + 2) % 3 + 1; i < str.Length; i += 3)
        {
            result += $" {str.Substring(i, 3)}";
        }
        return result;
    }

    public static Vector3 WithZ(this Vector2 p, float z) => new Vector3(p.x, p.y, z);

    public static Vector3 WithZ(this Vector3 p, float z) => new Vector3(p.x, p.y, z);
}
