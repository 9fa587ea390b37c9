// Stand-in for NGUI's EventDelegate: holds a callback, or a MonoBehaviour target and a method name with its parameters, and calls it.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    // A parameter's value: set by code, or read from a member of an object as a prefab binds it ({ "obj": …, "field": "value" })
    [System.Serializable]
    public class Parameter
    {
        public Object obj;
        public string field;
        object m_value;

        public object value
        {
            get
            {
                if (obj == null || this.field == null) return m_value;
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                return obj.GetType().GetField(this.field, flags)?.GetValue(obj) ?? obj.GetType().GetProperty(this.field, flags)?.GetValue(obj);
            }
            set { m_value = value; }
        }
    }

    const BindingFlags k_Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // What a prefab or scene sets on a button: the script and the name of its method to call.
    public MonoBehaviour target;
    public string methodName;

    readonly Callback m_callback;
    Parameter[] m_parameters;

    public EventDelegate() { }

    public EventDelegate(Callback call) { m_callback = call; m_parameters = new Parameter[0]; }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    MethodInfo Method()
    {
        MethodInfo method = null;
        if (target == null || methodName == null) return null;
        for (System.Type t = target.GetType(); t != null && method == null; t = t.BaseType)
            method = t.GetMethod(methodName, k_Flags | BindingFlags.DeclaredOnly);
        return method;
    }

    public Parameter[] parameters
    {
        get
        {
            if (m_parameters == null)
            {
                MethodInfo method = Method();
                m_parameters = new Parameter[method == null ? 0 : method.GetParameters().Length];
                for (int i = 0; i < m_parameters.Length; i++) m_parameters[i] = new Parameter();
            }
            return m_parameters;
        }
    }

    public void Execute()
    {
        if (m_callback != null) { m_callback(); return; }
        MethodInfo method = Method();
        if (method == null) return;
        var args = new object[method.GetParameters().Length];
        for (int i = 0; i < args.Length && i < parameters.Length; i++) args[i] = parameters[i].value;
        method.Invoke(target, args);
    }

    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        list.Clear();
        list.Add(del);
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray()) del.Execute();
    }
}
