using System;

public static class ActionExtensions
{
    public static void InvokeIfNotNull<T>(this Action<T> action, T arg)
    {
        if (action != null)
        {
            action(arg);
        }
    }
}
