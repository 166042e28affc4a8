// Stand-in for RebindActionUI, the Input System's rebinding-UI sample: it shows the key of one
// binding of an action of the scene's PlayerInput in its text. The picking of a new key is the
// host's `rebind` command.
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class RebindActionUI : MonoBehaviour
{
    public string actionName;
    public int bindingIndex;
    public Text bindingText;

    public void UpdateBindingDisplay()
    {
        string path = FindObjectOfType<PlayerInput>().actions[actionName].bindings[bindingIndex].effectivePath;
        bindingText.text = path.Substring(path.IndexOf('/') + 1);
    }
}
