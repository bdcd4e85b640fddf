using UnityEngine;

// The ruby combo does basically the same thing as gold, except it emits different pickups. We're going to add it in the same family.
// Especially since we want to reuse a lot of the logic and scripting on the object, it's a whole lot easier to just divert this
// The spawner references an AssetNode/prefab, and choppig that up into its mulitle different components seems painful.
[AddComponentMenu("Combo/Ruby Combo")]
public class RubyCombo : MonoBehaviour
{
    /// <summary>
    /// Starting disabled in the prefab and enabled here makes the shower's Start coroutine begin
    /// only when this combo starts.
    /// </summary>
    [SerializeField]
    private ShowerObjects					_ShowerObjectScript;
    
    private void Start()
    {
        _ShowerObjectScript.enabled = true;
    }
}
