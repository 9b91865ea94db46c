// Stand-in for Play services' Android.Gms.Tasks.Task (a Java Task<TResult>): the result of an
// asynchronous call to Google's services, completed later on another thread. Awaitable through
// Android.Gms.Extensions (Gms/Extensions.cs).
using System;
using System.Threading.Tasks;

namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        private readonly TaskCompletionSource<Java.Lang.Object> _completion = new TaskCompletionSource<Java.Lang.Object>();

        internal System.Threading.Tasks.Task<Java.Lang.Object> AsTask => _completion.Task;

        /// <summary>
        /// Completes on a worker thread, as Play services do; the main loop counts the work as
        /// pending until then, so running it until idle also runs what awaits the result.
        /// </summary>
        internal static Task Run(Func<Java.Lang.Object> work)
        {
            var task = new Task();
            Android.OS.Looper.MainLooper.OperationStarted();
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    task._completion.SetResult(work());
                }
                catch (Exception exception)
                {
                    task._completion.SetException(exception);
                }
                finally
                {
                    Android.OS.Looper.MainLooper.OperationCompleted();
                }
            });
            return task;
        }
    }
}
