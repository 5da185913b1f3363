/*
 * Holds a record of up to twenty-one optional string fields and renders them as one pipe-separated
 * line. Each new instance takes the next value of a counter shared by all instances and stores it
 * as text in Part0, so records are numbered in creation order. Callers fill the remaining fields
 * through their setters, and ToString then writes every non-null field from Part0 to Part20 in
 * that fixed order.
 */
using System.Linq;
using System.Text;

namespace AccountsMatcher
{
    class BaseData
    {
        /// <summary>
        /// Shared by all instances and starting at 1, so the first record created in a process is
        /// numbered 1; in the default unchecked context the counter wraps to 0 after uint.MaxValue.
        /// </summary>
        public static uint StreamNum = 1;
        public BaseData()
        {
            // Post-increment hands out the current value and then advances the counter, so the
            // first instance gets 1, the second gets 2, and the counter then holds 3.
            uint streamNum = StreamNum++;
            Part0 = streamNum.ToString();
        }

        /// <summary>
        /// A null field is skipped with its separator, so later fields shift left, while an empty
        /// string still produces an empty field. For example, Part0 "3", Part1 null and Part2 "ABC"
        /// give "3|ABC", but Part1 "" gives "3||ABC".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Only Part0 is written without a leading separator, so if Part0 has been set to null
            // the output begins with "|".
            if (Part0 != null)
            {
                sb.Append(string.Format("{0}", Part0));
            }

            if (Part1 != null)
            {
                sb.Append(string.Format("|{0}", Part1));
            }

            if (Part2 != null)
            {
                sb.Append(string.Format("|{0}", Part2));
            }

            if (Part3 != null)
            {
                sb.Append(string.Format("|{0}", Part3));
            }

            if (Part4 != null)
            {
                sb.Append(string.Format("|{0}", Part4));
            }

            if (Part5 != null)
            {
                sb.Append(string.Format("|{0}", Part5));
            }

            if (Part6 != null)
            {
                sb.Append(string.Format("|{0}", Part6));
            }

            if (Part7 != null)
            {
                sb.Append(string.Format("|{0}", Part7));
            }

            if (Part8 != null)
            {
                sb.Append(string.Format("|{0}", Part8));
            }

            if (Part9 != null)
            {
                sb.Append(string.Format("|{0}", Part9));
            }

            if (Part10 != null)
            {
                sb.Append(string.Format("|{0}", Part10));
            }

            if (Part11 != null)
            {
                sb.Append(string.Format("|{0}", Part11));
            }

            if (Part12 != null)
            {
                sb.Append(string.Format("|{0}", Part12));
            }

            if (Part13 != null)
            {
                sb.Append(string.Format("|{0}", Part13));
            }

            if (Part14 != null)
            {
                sb.Append(string.Format("|{0}", Part14));
            }

            if (Part15 != null)
            {
                sb.Append(string.Format("|{0}", Part15));
            }

            if (Part16 != null)
            {
                sb.Append(string.Format("|{0}", Part16));
            }

            if (Part17 != null)
            {
                sb.Append(string.Format("|{0}", Part17));
            }

            if (Part18 != null)
            {
                sb.Append(string.Format("|{0}", Part18));
            }

            if (Part19 != null)
            {
                sb.Append(string.Format("|{0}", Part19));
            }

            if (Part20 != null)
            {
                sb.Append(string.Format("|{0}", Part20));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Set by the constructor to the record's sequence number, but it stays writable, so a
        /// caller can replace or clear it.
        /// </summary>
        public string Part0
        {
            get;
            set;
        }

        /// <summary>
        /// Part1 through Part20 start as null and are not validated, so a value that itself
        /// contains "|" adds extra fields to the rendered line.
        /// </summary>
        public string Part1
        {
            get;
            set;
        }
        public string Part2
        {
            get;
            set;
        }
        public string Part3
        {
            get;
            set;
        }
        public string Part4
        {
            get;
            set;
        }
        public string Part5
        {
            get;
            set;
        }
        public string Part6
        {
            get;
            set;
        }
        public string Part7
        {
            get;
            set;
        }
        public string Part8
        {
            get;
            set;
        }
        public string Part9
        {
            get;
            set;
        }
        public string Part10
        {
            get;
            set;
        }
        public string Part11
        {
            get;
            set;
        }
        public string Part12
        {
            get;
            set;
        }
        public string Part13
        {
            get;
            set;
        }
        public string Part14
        {
            get;
            set;
        }
        public string Part15
        {
            get;
            set;
        }
        public string Part16
        {
            get;
            set;
        }
        public string Part17
        {
            get;
            set;
        }
        public string Part18
        {
            get;
            set;
        }
        public string Part19
        {
            get;
            set;
        }
        public string Part20
        {
            get;
            set;
        }
    }
}
