using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Allows a list to auto-grow to a specified index. Any empty indexes are filled with new entries.
    /// If using a struct for T, T must be immutable.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class AutoGrowList<T> : List<T>
    {
        protected abstract T CreateEntry();
        /// <summary>
        /// Filling up to index means a read also grows the list; a negative index after the offset
        /// is not grown and throws in base.
        /// </summary>
        private void AdjustSize(int index)
        {
            while (this.Count <= index)
            {
                this.Add(CreateEntry());
            }
        }
        /// <summary>
        /// This indexer hides the List one, so code holding the object as List&lt;T&gt; or
        /// IList&lt;T&gt; gets no growth or offset.
        /// </summary>
        public new T this[int index]
        {
            get
            {
                // Offset shifts the public index, so with offset 10 index 10 reads slot 0.
                index -= Offset;
                AdjustSize(index);
                return base[index];
            }
            set
            {
                index -= Offset;
                AdjustSize(index);
                base[index] = value;
            }
        }

        public int Offset { get; protected set; }

        protected AutoGrowList() { }
    }
    public class AutoDefaultList<T> : AutoGrowList<T>
    {
        protected override T CreateEntry()
        {
            // Reference types fill gaps with null; each new T() below gives a separate instance
            // per gap.
            return default(T);
        }
        public AutoDefaultList() { }
        public AutoDefaultList(int offset)
        {
            Offset = offset;
        }
    }
    public class AutoNewList<T> : AutoGrowList<T> where T : new()
    {
        protected override T CreateEntry()
        {
            return new T();
        }
        public AutoNewList() { }
        public AutoNewList(int offset)
        {
            Offset = offset;
        }
    }
}
