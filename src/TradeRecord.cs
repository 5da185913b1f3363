using System;

namespace AccountsMatcher
{
    /// <summary>
    /// Represents a trade record.
    /// </summary>
    class TradeRecord
    {
        /// <summary>
        /// The amount to trade
        /// </summary>
        private double m_Amount;

        /// <summary>
        /// Key used for matching
        /// </summary>
        private string m_MatchKey = string.Empty;

        /// <summary>
        /// Mark number for this record
        /// </summary>
        private uint m_Mark;

        /// <summary>
        /// Gets and sets the amount to trade
        /// </summary>
        public double Amount
        {
            get
            {
                return m_Amount;
            }
            set
            {
                m_Amount = value;
            }
        }

        /// <summary>
        /// Gets and sets the key used for matching
        /// </summary>
        public string MatchKey
        {
            get
            {
                return m_MatchKey;
            }
            set
            {
                m_MatchKey = value;
            }
        }

        /// <summary>
        /// Gets and sets the mark number for this record
        /// </summary>
        public uint MarkNum
        {
            get
            {
                return m_Mark;
            }
            set
            {
                m_Mark = value;
            }
        }

        /// <summary>
        /// Current mark number
        /// </summary>
        public static uint CurrentMarkNum;

        /// <summary>
        /// Compares amount and key with another record
        /// </summary>
        /// <param name="obj">Object to compare with</param>
        /// <returns>The result of this comparison</returns>
        public override bool Equals(object obj)
        {
            // A different type or null yields false rather than throwing.
            TradeRecord other = obj as TradeRecord;

            if (other == null)
            {
                return false;
            }

            // Exact double comparison: amounts that differ only by rounding, such as 0.1 + 0.2
            // against 0.3, do not match. MarkNum is ignored, so entries with different marks still
            // count as equal.
            return Amount == other.Amount && MatchKey == other.MatchKey;
        }

        /// <summary>
        /// Combines the hash codes of amount and key
        /// </summary>
        /// <returns>The hash code</returns>
        public override int GetHashCode()
        {
            // Must stay consistent with Equals, using only amount and key; MarkNum must stay out.
            // A null MatchKey throws here even though Equals accepts it.
            return Amount.GetHashCode() ^ MatchKey.GetHashCode();
        }
    }
}
