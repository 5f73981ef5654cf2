/*
 * Extension methods that destroy the first component of type T on the game object of a Component
 * or GameObject.
 */
using UnityEngine;

public static class ComponentExtensions
{
    public static void RemoveComponent<T>(this Component self) where T : Component
    {
        GameObject.Destroy(self.GetComponent<T>());
    }
}

public static class GameObjectExtensions
{
    public static void RemoveComponent<T>(this GameObject self) where T : Component
    {
        GameObject.Destroy(self.GetComponent<T>());
    }
}
