// Stand-in for Firebase.Extensions.TaskExtension: the continuation is posted to Unity's main
// thread (Host.MainThreadContext, pumped once a frame) when the task has finished. The returned
// task completes after the continuation has run; an exception thrown by the continuation is
// logged with Debug.LogException, as Unity logs a failing main-thread callback.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            return RunOnMainThread(task, () => continuation(task));
        }

        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return RunOnMainThread(task, () => continuation(task));
        }

        private static Task RunOnMainThread(Task task, Action continuation)
        {
            var done = new TaskCompletionSource<bool>();

            void Post()
            {
                Host.MainThreadContext.Instance.Post(_ =>
                {
                    try
                    {
                        continuation();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    done.TrySetResult(true);
                }, null);
            }

            if (task.IsCompleted)
            {
                Post();
            }
            else
            {
                task.ContinueWith(_ => Post(), TaskScheduler.Default);
            }
            return done.Task;
        }
    }
}
