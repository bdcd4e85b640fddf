using UnityEngine;
using System.Linq;

//To get animation events to fire on a object with an animator, attach a script that
//inherits from this to the object.  The script must be at the root of the object.
public class RootMotionListener : MonoBehaviour
{
    /// <summary>
    /// The default ignores the motion. The broadcaster's OnAnimatorMove stops the Animator applying
    /// it, so an override must move the object itself.
    /// </summary>
    public virtual void HandleRootMotion(Vector3 inRootMotion)
    {
        
    }
}
