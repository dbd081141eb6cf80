using System;
using System.Text;

namespace HUM_StringControl
{
    public static class Func
    {
        /// <summary>
        /// Joins the strings in the order they are given.
        /// </summary>
        public static string PlusStrings(params string[] strs)
        {
            StringBuilder m_Builder = new StringBuilder();
            for (int i = 0; i < strs.Length; i++)
                m_Builder.Append(strs[i]);
            return m_Builder.ToString();
        }
    }
}
