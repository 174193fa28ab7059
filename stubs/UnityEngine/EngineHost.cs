// Stand-in for the engine: the host's side of it. The scene, its lifecycle and the frame loop, input set
// between frames and the button click; example/ and tests/ call these members the way the engine would.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> allObjects = new List<GameObject>();

        internal static readonly List<Object> pendingDestroys = new List<Object>();

        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal static bool sceneLoaded;

        internal static int frameIndex;

        private static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        private static readonly Dictionary<(Type, string), MethodInfo> messageMethods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Every log line since the last Reset.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>The name of every clip played (Play or PlayOneShot) since the last Reset, in order.</summary>
        public static readonly List<string> Sounds = new List<string>();

        static EngineHost()
        {
            AudioSource.Played += (source, clip) => Sounds.Add(clip != null ? clip.name : "none");
        }

        public static bool QuitRequested
        {
            get { return Application.QuitRequested; }
        }

        /// <summary>The live scene objects in creation order, active and inactive; prefabs are not in it.</summary>
        public static IReadOnlyList<GameObject> SceneObjects
        {
            get { return allObjects.FindAll(gameObject => gameObject.InScene); }
        }

        /// <summary>Unloads the scene (OnDisable, OnDestroy), drops its assets and sets time, input and screen back.</summary>
        public static void Reset()
        {
            foreach (GameObject gameObject in allObjects.ToArray())
            {
                if (gameObject.transform.parent == null && !gameObject.destroyed)
                {
                    if (gameObject.activeInHierarchy)
                    {
                        Deactivate(gameObject);
                    }

                    DestroyHierarchy(gameObject);
                }
            }

            allObjects.Clear();
            pendingDestroys.Clear();
            coroutines.Clear();
            contacts.Clear();
            Log.Clear();
            Sounds.Clear();
            sceneLoaded = false;
            frameIndex = 0;
            Graphics.BlitCount = 0;
            Graphics.LastBlitMaterial = null;
            Time.Reset();
            Input.HostReset();
            Gamepad.HostReset();
            Application.HostReset();
            Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
        }

        /// <summary>A root object that is an asset: never in the scene, cloned by Instantiate.</summary>
        public static GameObject CreatePrefab(string name)
        {
            var prefab = new GameObject(name);
            prefab.isAsset = true;
            return prefab;
        }

        /// <summary>Awake then OnEnable, object by object in creation order; Start comes with the first frame.</summary>
        public static void LoadScene()
        {
            sceneLoaded = true;
            foreach (GameObject gameObject in SceneObjects)
            {
                if (gameObject.InScene && gameObject.activeInHierarchy)
                {
                    foreach (Component component in gameObject.components.ToArray())
                    {
                        AwakeAndEnable(component);
                    }
                }
            }
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                RunFrame();
            }
        }

        public static void Press(KeyCode key)
        {
            Input.HostPress(key);
        }

        public static void Hold(KeyCode key)
        {
            Input.HostHold(key);
        }

        public static void Release(KeyCode key)
        {
            Input.HostRelease(key);
        }

        public static void PadPress(string button)
        {
            PadButton(button).HostPress();
        }

        public static void PadHold(string button)
        {
            PadButton(button).HostHold();
        }

        public static void PadRelease(string button)
        {
            PadButton(button).HostRelease();
        }

        public static void PadStick(Vector2 value)
        {
            Gamepad.HostConnect().leftStick.HostSet(value);
        }

        public static void PadDpad(Vector2 value)
        {
            Gamepad.HostConnect().dpad.HostSet(value);
        }

        /// <summary>Invokes onClick of the enabled Button on the active GameObject with that name.</summary>
        public static bool Click(string name)
        {
            GameObject target = GameObject.Find(name);
            Button button = target == null ? null : target.GetComponent<Button>();
            if (button == null || !button.enabled)
            {
                return false;
            }

            button.onClick.Invoke();
            return true;
        }

        /// <summary>How many Graphics.Blit calls ran since the last Reset.</summary>
        public static int BlitCount
        {
            get { return Graphics.BlitCount; }
        }

        /// <summary>The material of the last Graphics.Blit; null for a plain copy.</summary>
        public static Material LastBlitMaterial
        {
            get { return Graphics.LastBlitMaterial; }
        }

        /// <summary>The float values set on a material, as "name value" pairs (empty when none).</summary>
        public static string MaterialFloats(Material material)
        {
            var values = new List<string>();
            foreach (KeyValuePair<int, float> pair in material.Floats)
            {
                values.Add(Shader.NameOf(pair.Key) + " " + pair.Value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
            }

            return string.Join(", ", values);
        }

        public static void Focus(bool hasFocus)
        {
            foreach (MonoBehaviour behaviour in EnabledOnActiveObjects<MonoBehaviour>())
            {
                Send(behaviour, "OnApplicationFocus", hasFocus);
            }
        }

        private static ButtonControl PadButton(string button)
        {
            Gamepad pad = Gamepad.HostConnect();
            switch (button)
            {
                case "South":
                    return pad.buttonSouth;
                case "East":
                    return pad.buttonEast;
                case "North":
                    return pad.buttonNorth;
                default:
                    throw new ArgumentException("Unknown pad button: " + button);
            }
        }

        private static void RunFrame()
        {
            frameIndex++;
            Input.HostBeginFrame();
            Gamepad.HostBeginFrame();
            Time.scaledTime += Time.deltaTime;

            foreach (MonoBehaviour behaviour in EnabledOnActiveObjects<MonoBehaviour>())
            {
                if (!behaviour.started && behaviour.awoken && IsRunning(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }

            // Triggers are stepped once per frame here and FixedUpdate is never sent, whereas
            // Unity runs its physics and FixedUpdate on a fixed timestep, zero or more times a
            // frame, before Update.
            StepTriggers();
            SendToRunning("Update");
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.owner == null)
                {
                    coroutine.done = true;
                }

                coroutine.Tick();
            }

            coroutines.RemoveAll(coroutine => coroutine.done);
            SendToRunning("LateUpdate");
            RenderCameras();
            // Pending destroys are carried out after rendering here, whereas Unity completes them
            // after the Update loop but before rendering, so an object destroyed this frame still
            // gets OnRenderImage.
            ProcessDestroys();
            Input.HostEndFrame();
            Gamepad.HostEndFrame();
        }

        /// <summary>The enabled components of type T on the active scene objects, in creation order.</summary>
        private static List<T> EnabledOnActiveObjects<T>() where T : Behaviour
        {
            var found = new List<T>();
            foreach (GameObject gameObject in allObjects)
            {
                if (gameObject.InScene && gameObject.activeInHierarchy)
                {
                    foreach (Component component in gameObject.components)
                    {
                        if (component is T behaviour && behaviour.enabledValue)
                        {
                            found.Add(behaviour);
                        }
                    }
                }
            }

            return found;
        }

        private static bool IsRunning(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabledValue && behaviour.gameObject.InScene && behaviour.gameObject.activeInHierarchy;
        }

        private static void SendToRunning(string method)
        {
            foreach (MonoBehaviour behaviour in EnabledOnActiveObjects<MonoBehaviour>())
            {
                if (behaviour.started && IsRunning(behaviour))
                {
                    Send(behaviour, method);
                }
            }
        }

        private static void RenderCameras()
        {
            foreach (Camera camera in Object.FindObjectsByType<Camera>(FindObjectsInactive.Exclude, FindObjectsSortMode.None))
            {
                if (!camera.enabled)
                {
                    continue;
                }

                foreach (Component component in camera.gameObject.components.ToArray())
                {
                    if (component is MonoBehaviour behaviour && IsRunning(behaviour))
                    {
                        // The camera's targetTexture is passed as the source and null as the
                        // destination, whereas in Unity the source holds the image the camera has
                        // just rendered.
                        Send(behaviour, "OnRenderImage", camera.targetTexture, null);
                    }
                }
            }
        }

        internal static void AwakeAndEnable(Component component)
        {
            if (!(component is MonoBehaviour behaviour) || behaviour.destroyed)
            {
                return;
            }

            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }

            if (behaviour.enabledValue && !behaviour.onEnableCalled && behaviour.gameObject.activeInHierarchy && !behaviour.destroyed)
            {
                behaviour.onEnableCalled = true;
                Send(behaviour, "OnEnable");
            }
        }

        /// <summary>Called when a GameObject becomes active in the hierarchy.</summary>
        internal static void Activate(GameObject gameObject)
        {
            if (!sceneLoaded || !gameObject.InScene || !gameObject.activeInHierarchy)
            {
                return;
            }

            foreach (Component component in gameObject.components.ToArray())
            {
                if (!gameObject.activeInHierarchy)
                {
                    return;
                }

                AwakeAndEnable(component);
            }

            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        /// <summary>Called when a GameObject stops being active in the hierarchy.</summary>
        internal static void Deactivate(GameObject gameObject)
        {
            if (!sceneLoaded || gameObject.destroyed)
            {
                return;
            }

            foreach (Component component in gameObject.components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    StopCoroutinesOf(behaviour);
                    if (behaviour.onEnableCalled)
                    {
                        behaviour.onEnableCalled = false;
                        Send(behaviour, "OnDisable");
                    }
                }
            }

            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void EnabledChanged(Behaviour changed)
        {
            if (!(changed is MonoBehaviour behaviour) || !sceneLoaded || !behaviour.gameObject.InScene || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }

            if (behaviour.enabledValue)
            {
                AwakeAndEnable(behaviour);
            }
            else if (behaviour.onEnableCalled)
            {
                behaviour.onEnableCalled = false;
                Send(behaviour, "OnDisable");
            }
        }

        private static void StopCoroutinesOf(MonoBehaviour behaviour)
        {
            foreach (Coroutine coroutine in coroutines)
            {
                if (coroutine.owner == behaviour)
                {
                    coroutine.done = true;
                }
            }
        }

        private static void ProcessDestroys()
        {
            while (pendingDestroys.Count > 0)
            {
                Object target = pendingDestroys[0];
                pendingDestroys.RemoveAt(0);
                if (target.destroyed)
                {
                    continue;
                }

                if (target is GameObject gameObject)
                {
                    if (gameObject.activeInHierarchy)
                    {
                        Deactivate(gameObject);
                    }

                    if (gameObject.transform.parent != null)
                    {
                        gameObject.transform.parent.children.Remove(gameObject.transform);
                    }

                    DestroyHierarchy(gameObject);
                }
                else if (target is Component component)
                {
                    DestroyComponent(component);
                    component.gameObject.components.Remove(component);
                }
            }
        }

        private static void DestroyHierarchy(GameObject gameObject)
        {
            foreach (Component component in gameObject.components.ToArray())
            {
                DestroyComponent(component);
            }

            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                DestroyHierarchy(child.gameObject);
            }

            gameObject.destroyed = true;
            allObjects.Remove(gameObject);
        }

        private static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                StopCoroutinesOf(behaviour);
                if (behaviour.onEnableCalled)
                {
                    behaviour.onEnableCalled = false;
                    Send(behaviour, "OnDisable");
                }

                if (behaviour.awoken)
                {
                    Send(behaviour, "OnDestroy");
                }
            }

            component.destroyed = true;
        }

        /// <summary>The 2D trigger step: enter, stay and exit messages for overlapping colliders.</summary>
        private static void StepTriggers()
        {
            List<Collider2D> colliders = EnabledOnActiveObjects<Collider2D>();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    // Only pairs on one GameObject are skipped here; Unity also ignores pairs
                    // whose colliders are attached to the same Rigidbody2D, such as a child
                    // collider under its parent's body.
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger)
                        && (a.HasSimulatedBody() || b.HasSimulatedBody()) && Collider2D.Overlap(a, b))
                    {
                        touching.Add((a, b));
                    }
                }
            }

            foreach ((Collider2D a, Collider2D b) pair in touching)
            {
                string message = contacts.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                SendTrigger(pair.a, pair.b, message);
            }

            foreach ((Collider2D a, Collider2D b) pair in contacts)
            {
                if (!touching.Contains(pair))
                {
                    SendTrigger(pair.a, pair.b, "OnTriggerExit2D");
                }
            }

            contacts.Clear();
            contacts.UnionWith(touching);
        }

        private static void SendTrigger(Collider2D a, Collider2D b, string message)
        {
            SendToObject(a, b, message);
            SendToObject(b, a, message);
        }

        private static void SendToObject(Collider2D self, Collider2D other, string message)
        {
            if (self.destroyed || !self.gameObject.activeInHierarchy)
            {
                return;
            }

            foreach (Component component in self.gameObject.components.ToArray())
            {
                // Disabled scripts get no trigger message here, whereas Unity sends trigger
                // messages to disabled MonoBehaviours as well.
                if (component is MonoBehaviour behaviour && IsRunning(behaviour))
                {
                    Send(behaviour, message, other);
                }
            }
        }

        /// <summary>Calls a message method (private, found by name) if the script has one.</summary>
        private static void Send(MonoBehaviour behaviour, string method, params object[] arguments)
        {
            Type type = behaviour.GetType();
            if (!messageMethods.TryGetValue((type, method), out MethodInfo info))
            {
                for (Type current = type; current != null && info == null; current = current.BaseType)
                {
                    foreach (MethodInfo candidate in current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (candidate.Name == method && candidate.GetParameters().Length == arguments.Length)
                        {
                            info = candidate;
                            break;
                        }
                    }
                }

                messageMethods[(type, method)] = info;
            }

            if (info == null)
            {
                return;
            }

            try
            {
                // The return value is dropped, so a Start declared as an IEnumerator never runs
                // its body here, whereas Unity runs such a Start as a coroutine.
                info.Invoke(behaviour, arguments);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogError(exception.InnerException);
            }
        }
    }
}
