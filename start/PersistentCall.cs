// The start: a listener as a scene stores it on a button or toggle (a target and its method's name), bound when the
// object wakes, so that it holds in the copies Instantiate makes of a prefab as well.
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.Start
{
    public class PersistentCall : MonoBehaviour
    {
        public Component Target;
        public string Method;

        public static void Add(Component on, Component target, string method)
        {
            var call = on.gameObject.AddComponent<PersistentCall>();
            call.Target = target;
            call.Method = method;
        }

        private void Awake()
        {
            var method = Target.GetType().GetMethod(Method);
            if (GetComponent<Toggle>() is Toggle toggle) toggle.onValueChanged.AddListener(on => method.Invoke(Target, new object[] { on }));
            else GetComponent<Button>().onClick.AddListener(() => method.Invoke(Target, null));
        }
    }
}
