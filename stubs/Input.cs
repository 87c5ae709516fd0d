// Stand-in for Unity's Input System and XR input, not those packages: a mouse, XR controllers with
// a trigger axis and XR devices with a trigger button, which the example and the tests add, press,
// move and pull as a device would.
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class InputControl { }

    public class InputControl<T> : InputControl
    {
        T valor;

        public T ReadValue() => valor;

        public void Fijar(T nuevo) => valor = nuevo;
    }

    public class InputDevice : InputControl
    {
        protected readonly Dictionary<string, InputControl> controles = new Dictionary<string, InputControl>();

        public InputControl this[string path] => controles[path];

        /// <summary>The control at path, or null when the device has none.</summary>
        public InputControl TryGetChildControl(string path) => controles.TryGetValue(path, out InputControl control) ? control : null;
    }

    public class Mouse : InputDevice
    {
        public static Mouse current { get; internal set; }

        public ButtonControl leftButton { get; } = new ButtonControl();
        public Vector2Control position { get; } = new Vector2Control();

        /// <summary>A left click at a screen point, seen during the next frame.</summary>
        public void Clic(Vector2 punto)
        {
            position.Fijar(punto);
            leftButton.Pulsar();
        }
    }

    public static class InputSystem
    {
        internal static readonly List<InputDevice> dispositivos = new List<InputDevice>();

        public static IReadOnlyList<InputDevice> devices => dispositivos;

        /// <summary>Connects a device; a mouse becomes Mouse.current.</summary>
        public static T AddDevice<T>() where T : InputDevice, new()
        {
            T dispositivo = new T();
            dispositivos.Add(dispositivo);
            if (dispositivo is Mouse raton)
                Mouse.current = raton;
            return dispositivo;
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float> { }

    public class Vector2Control : InputControl<Vector2> { }

    public class ButtonControl : InputControl
    {
        bool pulsado;

        /// <summary>True during exactly the one frame that follows a press.</summary>
        public bool wasPressedThisFrame { get; private set; }

        public void Pulsar() => pulsado = true;

        internal void Avanzar()
        {
            wasPressedThisFrame = pulsado;
            pulsado = false;
        }
    }
}

namespace UnityEngine.InputSystem.XR
{
    public class XRController : InputDevice
    {
        public XRController() { controles["trigger"] = new AxisControl(); }
    }
}

namespace UnityEngine.XR
{
    public struct InputFeatureUsage<T>
    {
        public readonly string name;

        public InputFeatureUsage(string name) { this.name = name; }
    }

    public static class CommonUsages
    {
        public static readonly InputFeatureUsage<bool> triggerButton = new InputFeatureUsage<bool>("TriggerButton");
    }

    public class InputDevice
    {
        readonly Dictionary<string, bool> valores = new Dictionary<string, bool>();

        /// <summary>False for a feature the device has not reported yet.</summary>
        public bool TryGetFeatureValue(InputFeatureUsage<bool> usage, out bool value) => valores.TryGetValue(usage.name, out value);

        public void Fijar(InputFeatureUsage<bool> usage, bool valor) => valores[usage.name] = valor;
    }

    public static class InputDevices
    {
        internal static readonly List<InputDevice> conectados = new List<InputDevice>();

        public static void GetDevices(List<InputDevice> inputDevices)
        {
            inputDevices.Clear();
            inputDevices.AddRange(conectados);
        }

        public static InputDevice Conectar()
        {
            InputDevice dispositivo = new InputDevice();
            conectados.Add(dispositivo);
            return dispositivo;
        }
    }
}
