using System;
using System.Collections.Generic;
using System.Reflection;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Sprites;

namespace SelvoVel.Tests
{
    /// <summary>
    /// An automation (and its controller) in the mode it is given, whose script answers
    /// question "0" wrong and every other right; it keeps a flow of its own, notes the text its
    /// controller clicks and the expected names CompareImage is given, and does nothing else.
    /// </summary>
    public class ScriptedAutomation : DispatchProxy
    {
        private readonly Dictionary<string, bool> _flow = new Dictionary<string, bool>();
        private IAutomationControl _controller;

        private TestModes _mode;

        public IText Clicked { get; private set; }

        public readonly List<string> Expected = new List<string>();

        public static IAutomation In(TestModes mode)
        {
            var automation = Create<IAutomation, ScriptedAutomation>();
            ((ScriptedAutomation)(object)automation)._mode = mode;
            return automation;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            switch (method.Name)
            {
                case "get_TestMode":
                    return _mode;
                case "GetAnswer":
                    return (string)args[0] != "0";
                case "get_Flow":
                    return _flow;
                case "get_Controller":
                    return _controller ?? (_controller = Create<IAutomationControl, ScriptedAutomation>());
                case "ClickOnSprite":
                    Clicked = args[0] as IText;
                    break;
                case "CompareImage":
                    Expected.AddRange((List<string>)args[1]);
                    break;
            }
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }
}
