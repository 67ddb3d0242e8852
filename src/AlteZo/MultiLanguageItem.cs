/*
 * One localized entry: its LID key, value and extra plusInfo, plus a type kept out of
 * serialization that dictionary loading fills in from the file it came from. CopyTo makes a
 * shallow memberwise copy.
 */
using System;

namespace AlteZo
{
    public class MultiLanguageItem
    {
        public string LID = "";                 //lid是一串字符,为了通用,语言包中标示该段文字  
        public string plusInfo = "";            //额外信息
        public string value = "";              //实际的值  
        [NonSerialized] public TYPE type;       //资源类型

        public MultiLanguageItem CopyTo()
        {
            return this.MemberwiseClone() as MultiLanguageItem;
        }

        public enum TYPE
        {
            UNKNOWN = 0,
            TEXT,
            RESOURCE,
            CODE,
        }
    }
}
