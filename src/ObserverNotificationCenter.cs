using System;
using System.Collections.Generic;

/// <summary>
/// String-keyed notifications. Each observer has at most one handler per name; PostNotify calls
/// every handler of that name at once with the arguments as given. Unknown names are ignored.
/// </summary>
public class ObserverNotificationCenter
{
    private static ObserverNotificationCenter instance;
    public static ObserverNotificationCenter Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ObserverNotificationCenter();
            }
            return instance;
        }
    }

    private class Observer
    {
        public object target;
        public Action<object[]> handler;
    }

    private Dictionary<string, List<Observer>> observers = new Dictionary<string, List<Observer>>();

    public void AddObserver(object observer, string name, Action<object[]> handler)
    {
        List<Observer> list;
        if (!observers.TryGetValue(name, out list))
        {
            list = new List<Observer>();
            observers.Add(name, list);
        }
        // A second registration of the same observer replaces its handler.
        list.RemoveAll(o => o.target == observer);
        list.Add(new Observer { target = observer, handler = handler });
    }

    public void AddObserver(object observer, string name, Action handler)
    {
        AddObserver(observer, name, (object[] args) => handler());
    }

    public void RemoveObserver(object observer, string name)
    {
        List<Observer> list;
        if (observers.TryGetValue(name, out list))
        {
            list.RemoveAll(o => o.target == observer);
        }
    }

    public void PostNotify(string name, params object[] args)
    {
        List<Observer> list;
        if (!observers.TryGetValue(name, out list))
        {
            return;
        }
        if (args == null)
        {
            args = new object[0];
        }
        // A copy, since handlers may add or remove observers while the list is being walked.
        foreach (Observer o in list.ToArray())
        {
            o.handler(args);
        }
    }
}
