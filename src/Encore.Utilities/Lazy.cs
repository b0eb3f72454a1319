using System;

namespace Encore.Utilities
{
    /// <summary>
    /// A source that computes its value on the first Load and keeps it.
    /// </summary>
    public class Lazy<T> : ISource<T>
    {
        public Lazy(Func<T> factory)
        {
            Factory = factory;
        }

        public T Load()
        {
            if (!IsLoaded)
            {
                Value = Factory();
                IsLoaded = true;
            }

            return Value;
        }

        #region Private Properties
        private Func<T> Factory { get; set; }
        private bool IsLoaded { get; set; }
        private T Value { get; set; }
        #endregion
    }
}
