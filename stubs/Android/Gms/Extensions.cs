// Stand-in for Xamarin's Android.Gms.Extensions (TasksExtensions): makes a Play services Task
// awaitable, so `await task` gives its Java result.
using System.Runtime.CompilerServices;

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task) => task.AsTask.GetAwaiter();
    }
}
