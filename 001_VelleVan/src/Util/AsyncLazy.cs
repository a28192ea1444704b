using System;
using System.Threading.Tasks;

namespace VelleVan.Util
{
    /// <summary>
    /// Defers a value until first awaited; every later await gets the same Task, including a stored
    /// exception if the factory threw.
    /// </summary>
    public class AsyncLazy<T>
    {
        /// <summary>
        /// Constructor that takes in a function
        /// </summary>
        /// <param name="factory"></param>
        public AsyncLazy(Func<T> factory)
        {
            // Task.Run keeps the factory off the awaiting thread, and Lazy ensures it starts only
            // once.
            instance = new Lazy<Task<T>>(() => Task.Run(factory));
        }

        /// <summary>
        /// Constructor that takes in an asyncronous function
        /// </summary>
        /// <param name="factory"></param>
        public AsyncLazy(Func<Task<T>> factory)
        {
            instance = new Lazy<Task<T>>(() => Task.Run(factory));
        }

        public System.Runtime.CompilerServices.TaskAwaiter<T> GetAwaiter()
        {
            return instance.Value.GetAwaiter();
        }

        readonly Lazy<Task<T>> instance;
    }
}
