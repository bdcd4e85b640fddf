/*
 * Swaps a placeholder widget for an instance of a prefab. The instance becomes a sibling of the
 * placeholder and takes its position, rotation, scale, size, anchors, depth, name, and click or
 * press handlers. Replace runs in Start when auto-replace is on, or the first time Child is read.
 * ReplaceAndNuke then destroys the placeholder and returns the instance.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIWidget))]
class UIWidgetReplacer : MonoBehaviour
{
    [SerializeField]
    UIWidget _SourcePrefab = null;

    [SerializeField]
    bool _ShouldAutoReplace = true;

    GameObject _Child = null; // we'll create this

    public GameObject Child
    {
        get 
        {
            if (_Child == null)
            {
                Replace();
            }
            return _Child;
        }
    }

    public void Start()
    {
        if (_ShouldAutoReplace && _Child == null)
        {
            Replace();
        }
    }

    void Replace()
    {
        // Each call makes a new instance; Start and Child call it only while there is none.
        _Child = (GameObject)Instantiate(_SourcePrefab.gameObject);
        UIWidget newWidget = _Child.GetComponent<UIWidget>();

        // _Child is already set, so reading Child here does not call Replace again.
        Transform childTransform = Child.transform;
        Transform thisTransform = transform;
        // Gives the instance the placeholder's parent rather than the placeholder itself, so
        // destroying the placeholder leaves the instance in place.
        childTransform.parent = thisTransform.parent;
        childTransform.localPosition = thisTransform.localPosition;
        childTransform.localRotation = thisTransform.localRotation;
        childTransform.localScale = thisTransform.localScale;

        UIWidget oldWidget = GetComponent<UIWidget>();
        newWidget.width = oldWidget.width;
        newWidget.height = oldWidget.height;

        // Copies the anchor fields into the new widget's own anchor objects, so the new anchors
        // point at the same targets as the placeholder's.
        CopyAnchor(oldWidget.leftAnchor, newWidget.leftAnchor);
        CopyAnchor(oldWidget.topAnchor, newWidget.topAnchor);
        CopyAnchor(oldWidget.rightAnchor, newWidget.rightAnchor);
        CopyAnchor(oldWidget.bottomAnchor, newWidget.bottomAnchor);

        newWidget.depth = oldWidget.depth;

        // Marks the widget and its children for update so the copied size and anchors take effect.
        newWidget.Invalidate(true);

        CopyEvents();

        _Child.name = name; // take my name!
    }

    public GameObject ReplaceAndNuke()
    {
        GameObject repl = Child;
        // Destroy removes only the placeholder; the instance is a sibling and stays.
        Destroy(gameObject);
        return repl;
    }

    void CopyEvents()
    {
        UIEventTrigger trigger = GetComponent<UIEventTrigger>();
        if (trigger != null)
        {
            // A button on the instance receives only the click handlers. Otherwise, an event
            // trigger on the instance receives both click and press handlers. If the instance has
            // neither, no handlers are copied.
            UIButton button = _Child.GetComponent<UIButton>();
            if (button != null)
            {
                CopyEventDelegateList(trigger.onClick, button.onClick);
            }
            else
            {
                UIEventTrigger childTrigger = _Child.GetComponent<UIEventTrigger>();
                if (childTrigger != null)
                {
                    CopyEventDelegateList(trigger.onClick, childTrigger.onClick);
                    CopyEventDelegateList(trigger.onPress, childTrigger.onPress);
                }
            }
        }
    }

    void CopyEventDelegateList(List<EventDelegate> inSource, List<EventDelegate> inDest)
    {
        foreach (EventDelegate e in inSource)
        {
            EventDelegate.Add(inDest, e);
        }
    }

    void CopyAnchor(UIRect.AnchorPoint inSourceAnchor, UIRect.AnchorPoint inDestAnchor)
    {
        inDestAnchor.relative = inSourceAnchor.relative;
        inDestAnchor.absolute = inSourceAnchor.absolute;
        inDestAnchor.target = inSourceAnchor.target;
        inDestAnchor.rect = inSourceAnchor.rect;
    }
}
