// Stand-in for NGUI's EventDelegate: holds a callback, or a MonoBehaviour target and a method name with its parameters, and calls it.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    public class Parameter
    {
        public object value { get; set; }
    }

    const BindingFlags k_Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    readonly Callback m_callback;
    readonly MonoBehaviour m_target;
    readonly MethodInfo m_method;

    public EventDelegate(Callback call) { m_callback = call; parameters = new Parameter[0]; }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        m_target = target;
        for (System.Type t = target.GetType(); t != null && m_method == null; t = t.BaseType)
            m_method = t.GetMethod(methodName, k_Flags | BindingFlags.DeclaredOnly);
        int count = m_method == null ? 0 : m_method.GetParameters().Length;
        parameters = new Parameter[count];
        for (int i = 0; i < count; i++) parameters[i] = new Parameter();
    }

    public Parameter[] parameters { get; }

    public void Execute()
    {
        if (m_callback != null) { m_callback(); return; }
        if (m_method == null || m_target == null) return;
        var args = new object[parameters.Length];
        for (int i = 0; i < args.Length; i++) args[i] = parameters[i].value;
        m_method.Invoke(m_target, args);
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
