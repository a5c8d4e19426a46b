namespace DorvaVex
{
    /// <summary>
    /// Lazily creates one T per closed type through Current. Tests can assign Current, and Reset
    /// clears it so that the next read makes a fresh T.
    /// </summary>
    public abstract class EnvironmentBase<T> where T : new()
    {
        private static T _current;

        public static T Current
        {
            get
            {
                if (ReferenceEquals(_current, null)) _current = new T();
                return _current;
            }
            set { _current = value; }
        }

        public static void Reset()
        {
            Current = default(T);
        }
    }
}
