/*
 * Reading Instance when no instance is stored creates a new GameObject named "ShopAtlasGenerator"
 * and adds this component to it. Both texture-coordinate lookups return Vector2.zero whatever
 * their argument, and the atlas properties can only be set inside the class.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopAtlasGenerator : MonoBehaviour
{
    static ShopAtlasGenerator _Instance = null;
    public ShopAtlasGenerator Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new GameObject("ShopAtlasGenerator").AddComponent<ShopAtlasGenerator>();
            }
            return _Instance;
        }
    }

    public Texture2D CategoriesAtlas
    {
        get;
        private set;
    }

    public Vector2 GetTexCoordsForCategory(int inIndex)
    {
        return Vector2.zero;
    }

    public Vector2 GetTexCoordsForCategory(string inCategory)
    {
        return Vector2.zero;
    }

    public Dictionary<string, Texture2D> CategoryItemAtlasLookup
    {
        get;
        private set;
    }

    void CreateCategoryAtlas()
    {
    }
}
