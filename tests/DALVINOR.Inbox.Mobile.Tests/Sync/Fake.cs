using System.Reflection;

namespace DALVINOR.Inbox.Mobile.Tests.Sync;

/// <summary>
/// Any of the app's service interfaces for a test: a call goes to the answer given for the
/// member's name (a property getter is "get_Name"), else gets a default (a completed task, the
/// type's default); every call is recorded.
/// </summary>
public class Fake<T> : DispatchProxy where T : class
{
    private Dictionary<string, Func<object[], object>> _answers;

    public List<(string Name, object[] Args)> Calls { get; } = new();

    public static T Create(Dictionary<string, Func<object[], object>> answers = null)
    {
        T proxy = Create<T, Fake<T>>();
        ((Fake<T>)(object)proxy)._answers = answers ?? new();
        return proxy;
    }

    public static Fake<T> Of(T proxy) => (Fake<T>)(object)proxy;

    protected override object Invoke(MethodInfo method, object[] args)
    {
        lock (Calls)
        {
            Calls.Add((method.Name, args));
        }
        if (_answers.TryGetValue(method.Name, out Func<object[], object> answer))
        {
            return answer(args);
        }
        Type type = method.ReturnType;
        if (type == typeof(Task))
        {
            return Task.CompletedTask;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
        {
            Type result = type.GetGenericArguments()[0];
            return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(result)
                .Invoke(null, [result.IsValueType ? Activator.CreateInstance(result) : null]);
        }
        return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }
}
