using System;

namespace Project_WMBus
{
    /// <summary>
    /// Custom description attributes read by the EnumExtenders methods, each holding one string set
    /// through its constructor.
    /// </summary>
    public class DescTranslate:System.Attribute
    {
        public DescTranslate(string descriptionru)
        {
            Descriptionru = descriptionru;
        }
        public string Descriptionru { get; private set; }
    }

    public class DescMeasure : System.Attribute
    {
        public DescMeasure(string descriptionmeasure)
        {
            DescriptionMeasure = descriptionmeasure;
        }
        public string DescriptionMeasure { get; private set; }
    }

    public class DescMeasureTranslate : System.Attribute
    {
        public DescMeasureTranslate(string descriptionmeasureru)
        {
            DescriptionMeasureRu = descriptionmeasureru;
        }
        public string DescriptionMeasureRu { get; private set; }
    }

    /// <summary>
    /// Each method looks up the enum field named by ToString and returns the text of one attribute
    /// on it. A combined flags value or an undefined number has no such field, so it falls back.
    /// </summary>
    public static class EnumExtenders
    {
        public static string ToStringX(this Enum enumerate)
        {
            System.Type type = enumerate.GetType();
            // GetField returns null for names such as "A, B" or a bare number, which makes the
            // early return below the normal path for mixed flags.
            System.Reflection.FieldInfo fieldinfo = type.GetField(enumerate.ToString());
            if (fieldinfo == null)              //не была найдена для enumerate.ToString() описывающее его поле
                return enumerate.ToString();
            System.ComponentModel.DescriptionAttribute[] attr =
                    (System.ComponentModel.DescriptionAttribute[])fieldinfo.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            if (attr.Length > 0)                //массив получился не пустым
                return attr[0].Description;
            return enumerate.ToString();        //не смогли получить описание данного поля
        }

        /// <summary>
        /// Falls back to the DescriptionAttribute text rather than the raw name, so a missing
        /// translation still shows a description.
        /// </summary>
        public static string ToStringXTranslate(this Enum enumerate)
        {
            System.Type type = enumerate.GetType();
            System.Reflection.FieldInfo fieldinfo = type.GetField(enumerate.ToString());
            if (fieldinfo == null)              //не была найдена для enumerate.ToString() описывающее его поле
                return enumerate.ToStringX();
            DescTranslate[] attr = (DescTranslate[])fieldinfo.GetCustomAttributes(typeof(DescTranslate), false);
            if (attr.Length > 0)                //массив получился не пустым
                return attr[0].Descriptionru;
            return enumerate.ToStringX();        //не смогли получить перевод данного поля
        }

        public static string ToStringXMeasure(this Enum enumerate)
        {
            System.Type type = enumerate.GetType();
            System.Reflection.FieldInfo fieldinfo = type.GetField(enumerate.ToString());
            if (fieldinfo == null)              //не была найдена для enumerate.ToString() описывающее его поле
                return enumerate.ToString();
            DescMeasure[] attr = (DescMeasure[])fieldinfo.GetCustomAttributes(typeof(DescMeasure), false);
            if (attr.Length > 0)                //массив получился не пустым
                return attr[0].DescriptionMeasure;
            return enumerate.ToString();        //не смогли получить описание данного поля
        }

        /// <summary>
        /// Falls back to the untranslated unit from ToStringXMeasure, which in turn falls back to
        /// the enum name.
        /// </summary>
        public static string ToStringXMeasureTranslate(this Enum enumerate)
        {
            System.Type type = enumerate.GetType();
            System.Reflection.FieldInfo fieldinfo = type.GetField(enumerate.ToString());
            if (fieldinfo == null)              //не была найдена для enumerate.ToString() описывающее его поле
                return enumerate.ToStringXMeasure();
            DescMeasureTranslate[] attr = (DescMeasureTranslate[])fieldinfo.GetCustomAttributes(typeof(DescMeasureTranslate), false);
            if (attr.Length > 0)                //массив получился не пустым
                return attr[0].DescriptionMeasureRu;
            return enumerate.ToStringXMeasure();        //не смогли получить перевод данного поля
        }
    }
}
