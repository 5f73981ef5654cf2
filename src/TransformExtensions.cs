using UnityEngine;

/// <summary>
/// Sets one part of the local position and keeps the rest.
/// </summary>
public static class TransformExtensions
{
    public static void SetLocalPosition(this RectTransform self, float x, float y)
    {
        self.localPosition = new Vector3(x, y, self.localPosition.z);
    }

    public static void SetLocalPositionX(this Transform self, float x)
    {
        self.localPosition = new Vector3(x, self.localPosition.y, self.localPosition.z);
    }
}
