// Stands in for Java.Lang (Xamarin.Android's bridge to Java): Object, the base of the Java-side classes.
using System;

namespace Java.Lang
{
    /// <summary>Base of the Android and listener classes; Dispose releases the object.</summary>
    public class Object : IDisposable
    {
        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
