/*
 * Converts text between semicolon-separated record lines and multi-line forms. It splits a line
 * into exactly seven fields, turns commas into CRLF breaks, and turns CRLF back into semicolons.
 * The methods keep no state beyond readonly separators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace EVDARIA.Zalvoto.Protocal.RalleVex.dt6650
{
    public class DataAnalyze_SDCard
    {
        public static readonly string PART_PATH_NAME = "EBOOK\\Memory Data";       //FLASH盘符

        public readonly int LINE_ARRAY_LENGTH = 7; //分号分割的长度表达式;
        public readonly char LINE_ARRAY_SPLIT = ';';//分号分割符;
        public readonly char VALUE_MORE_LINE_SPLIT = ','; //逗号分割符;
        public readonly string VALUE_COMMA = ",";  //逗号;
        public readonly string VALUE_ENTER_RETURN = "\r\n";//回车换行;

        /// <summary>
        /// 以分号( ';' )为分割符的单行数据至list转换;
        /// </summary>
        /// <param name="lineData"></param>
        /// <returns></returns>
        public List<string> ayDataFromLine(string lineData)
        {
            List<string> ayValue = new List<string>();
            // A null lineData throws inside the try and is swallowed, so the caller gets an empty
            // list.
            try
            {
                string[] ayTemp = lineData.Split(LINE_ARRAY_SPLIT);
                // Any other field count yields an empty list. For example, "a;b;c" splits into 3
                // parts, and seven fields plus a trailing semicolon give 8.
                if (ayTemp.Length == LINE_ARRAY_LENGTH)
                {
                    ayValue = ayTemp.ToList();
                }
            }
            catch (Exception)
            {
            }
            return ayValue;
        }

        /// <summary>
        /// 字符型逗号到回车换行;
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public List<string> ayDataCharToLines(List<string> list)
        {
            List<string> ayStr = new List<string>();
            foreach (string str in list)
            {
                // Turns "1,2" into "1\r\n2". A null element throws here, because this overload has
                // no null check.
                ayStr.Add(str.Replace(VALUE_COMMA, VALUE_ENTER_RETURN));
            }
            return ayStr;
        }
        /// <summary>
        /// 字符型逗号到回车换行;
        /// </summary>
        /// <param name="oldstring"></param>
        /// <returns></returns>
        public string ayDataCharToLines(string oldstring)
        {
            if (oldstring == null)
                return "";
            return oldstring.Replace(VALUE_COMMA, VALUE_ENTER_RETURN);
        }
        /// <summary>
        /// 字符型回车换行到分号分割字符
        /// </summary>
        /// <param name="oldstring"></param>
        /// <returns></returns>
        public string ayDataCharFromReturn(string oldstring)
        {
            if (oldstring == null)
                return "";
            // Only CRLF pairs are replaced, so "a\r\nb" becomes "a;b" while a lone "\n" stays.
            return oldstring.Replace(VALUE_ENTER_RETURN, LINE_ARRAY_SPLIT.ToString());
        }
    }
}
