// Stand-in for the engine: the base of the game's scripts; runs coroutines.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Coroutines of all scripts share the host's list, and stopping one only marks it done.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;

        internal bool started;

        internal bool onEnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }

            var coroutine = new Coroutine(this, routine);
            EngineHost.coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in EngineHost.coroutines)
            {
                if (coroutine.owner == this)
                {
                    coroutine.done = true;
                }
            }
        }
    }
}
