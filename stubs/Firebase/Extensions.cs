// Stand-in for Firebase's task extension for Unity: a continuation that runs on the engine's main
// thread, here in the next frame of the engine stand-in's player loop.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return task.ContinueWith(continuation, Host.MainThread);
        }
    }
}
