/*
 * Holds a slot's description, with properties filled reflectively from the JSON object. If a
 * PictureSheet name is present, that texture is loaded from Resources.
 */
using System;
using UnityEngine;
using SimpleJSON;

[Serializable]
public class ItemSlotInfo
{
    public ItemSlotInfo(JSONClass inSlotObject)
    {
        JSONUtils.LoadFieldsAndPropertiesFromJSON(this, inSlotObject);
        
        String picSheetName;
        // Without a PictureSheet key the texture stays null.
        if (inSlotObject.TryGetValue("PictureSheet", out picSheetName))
        {
            PictureSheet = (Texture2D)Resources.Load(picSheetName, typeof(Texture));
        }
    }

    public string Name { get; private set; }
    public string Description { get; private set; }
    public string PrimaryAttribute { get; private set; }
    public string CameraFlourishAnim { get; private set; }
    public string Hint { get; private set; }
    public ItemSlotBehavior ItemSlotBehavior { get; private set; }
    public Texture2D PictureSheet { get; private set; } 
}
