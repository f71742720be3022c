/*
 * Static helpers for WPF code: building combo-box items, searching the visual tree, and turning
 * loosely typed objects into bool, int, double, DateTime and Thickness values. Each TryParse
 * method first sets its out value to a fallback and returns false on null. It then asks
 * CheckValueTypeForConversion whether the source type may be converted at all, and only after that
 * gate does it parse the object's ToString text. Parse errors are caught or avoided with TryParse
 * calls, so bad text normally ends in a false return with the fallback still in place.
 * TryParseDateTime logs each failed attempt through SquirrelsCommonLogger at verbose level.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElriBex
{
    public class CalviRioExtendedFunctionality : SquirrelsBaseClass
    {
        /// <summary>
        /// Gate shared by every TryParse method. It returns true when the source type equals the
        /// target, is the target's nullable underlying type, or has the same type-name text
        /// ignoring case; otherwise it returns true only when the upper-cased source name is in the
        /// list below. A null on either side gives false. Example: a String source passes for any
        /// target, and a DateTime source passes for DateTime? through the nullable check.
        /// </summary>
        private static bool CheckValueTypeForConversion(Type convertFromType, Type convertToType)
        {
            if (convertFromType == null || convertToType == null)
            {   return false;
            }

            // A plain value passes for the nullable type that wraps it, such as Int32 for int?.
            if (convertFromType == convertToType || convertFromType == Nullable.GetUnderlyingType(convertToType))
            {   return true;
            }

            // Type.ToString gives the namespace-qualified name, so a string source is compared
            // here as "SYSTEM.STRING".
            string valueTypeString = convertFromType.ToString().ToUpperInvariant();

            if (valueTypeString == convertToType.ToString().ToUpperInvariant())
            {   return true;
            }

            // Only the source type is checked; the target type plays no part beyond the matches
            // above.
            switch (valueTypeString)
            {
                case "DOUBLE":
                case "INT":
                case "STRING":
                case "SYSTEM.STRING":
                case "UINT":
                case "SYSTEM.UINT8":
                case "SYSTEM.UINT16":
                case "SYSTEM.UINT32":
                case "SYSTEM.UINT64":
                    break;

                // Any other source type, such as Single or Decimal, is logged at production level
                // and refused.
                default:
                    SquirrelsCommonLogger.WriteLine("[SQWPF] ERROR: Not handling value type " + valueTypeString + " in TryParse " + convertToType.ToString(),
                            SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Production);
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Builds an item whose visible Content is the text and whose Tag carries the caller's
        /// object, so a selection handler can read the value back from Tag. The item is added to
        /// the combo box only when one is given; it is returned either way, so a null box just
        /// yields a detached item.
        /// </summary>
        public static System.Windows.Controls.ComboBoxItem CreateComboBoxItem(string content, object t, System.Windows.Controls.ComboBox cb)
        {
            System.Windows.Controls.ComboBoxItem item = new System.Windows.Controls.ComboBoxItem();
            item.Content = content;
            item.Tag = t;

            if (cb != null)
            {
                cb.Items.Add(item);
            }

            return item;
        }

        /// <summary>
        /// Returns the first match in FindVisualChildren order: a depth-first search where each
        /// child comes before its own descendants. Returns null when nothing matches or obj is
        /// null. Because the enumeration is lazy, the search stops at the first hit.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            foreach (childItem child in FindVisualChildren<childItem>(obj))
            {
                return child;
            }

            return null;
        }

        /// <summary>
        /// Lazily walks the visual tree below depObj and yields every descendant of type T; depObj
        /// itself is never yielded. A null root gives an empty sequence.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj)
            where T : DependencyObject
        {
            if (depObj != null)
            {
                // VisualTreeHelper reads the visual tree, so elements that exist only in the
                // logical tree, or are not yet rendered, are not found.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);

                    if (child != null && child is T)
                    {   yield return (T)child;
                    }

                    // Recursing after yielding the child gives pre-order: a matching parent is
                    // returned before any matching element inside it.
                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {   yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Shorthand with false as the fallback value.
        /// </summary>
        public static bool TryParseBool(object value, out bool result)
        {
            return TryParseBool(value, false, out result);
        }

        public static bool TryParseBool(object value, bool defaultValue, out bool result)
        {
            // Result holds the default on every failing path.
            result = defaultValue;

            if (value == null)
            {   return false;
            }

            Type valueType = value.GetType();

            // A boxed bool is taken directly; its text "True" or "False" always parses.
            if (valueType == typeof(bool))
            {
                result = bool.Parse(value.ToString());
                return true;
            }

            if (valueType == typeof(bool) || valueType == typeof(bool?))
            {   return (bool)value;
            }

            // String input passes this gate. For example "1" gives true, "FALSE" gives false, and
            // "yes" fails.
            if (!CheckValueTypeForConversion(valueType, typeof(bool)))
            {   return false;
            }

            try
            {
                string valueString = value.ToString();

                // Accepts "True" and "False" in any case; when this fails result keeps the default.
                bool parsed;
                if (bool.TryParse(valueString, out parsed))
                {   result = parsed;
                    return true;
                }

                // "1" means true and "0" false; other numbers fall through to bool.Parse, which
                // throws and returns false.
                if (valueString == "1")
                {   result = true;
                    return true;
                }

                if (valueString == "0")
                {   result = false;
                    return true;
                }

                result = bool.Parse(valueString);
                return true;
            }
            catch (Exception)
            {   return false;
            }
        }

        /// <summary>
        /// Tries ever looser ways to read a date and stops at the first that works: invariant
        /// culture, current culture, DateTime.TryParse, then reordering three delimited parts. On
        /// failure the result stays null.
        /// </summary>
        public static bool TryParseDateTime(object value, out DateTime? result)
        {
            SquirrelsCommonLogger.WriteLine("TryParseDateTime", SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);

            // Null is the fallback, and each later stage checks it to decide whether to go on.
            result = null;

            if (value == null)
            {   return false;
            }

            if (!CheckValueTypeForConversion(value.GetType(), typeof(DateTime?)))
            {   return false;
            }

            string valueString = value.ToString();

            try
            {
                // Invariant culture comes first, so month-first text such as "05/13/2021" is read
                // before any culture-specific order.
                result = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                SquirrelsCommonLogger.WriteLine("   Unable to convert with invariant culture: " + ex.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
                result = null;
            }

            if (result != null)
            {   return true;
            }

            try
            {
                // Second attempt uses the machine's culture, so day-first text can succeed here on
                // a day-first system.
                result = Convert.ToDateTime(value, CultureInfo.CurrentCulture);
            }
            catch (Exception ex)
            {
                SquirrelsCommonLogger.WriteLine("   Unable to convert with current culture: " + ex.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
                result = null;
            }

            if (result != null)
            {   return true;
            }

            try
            {
                DateTime tempResult;

                if (DateTime.TryParse(valueString, out tempResult))
                {   result = tempResult;
                }
            }
            catch (Exception ex)
            {
                SquirrelsCommonLogger.WriteLine("   Unable to TryParse: " + ex.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
                result = null;
            }

            if (result != null)
            {   return true;
            }

            // Be aggressive...
            if (valueString.Contains(" "))
            {   valueString = valueString.Substring(0, valueString.IndexOf(" ") + " ".Length);
            }

            // Stays null when the text has none of the delimiters, which sends control to the else
            // branch below.
            string[] delimedValues = null;

            string[] delims = new string[] { "/", ".", "-" };

            // Every delimiter is checked, so when several are present the last one in this list is
            // used for the split: "-" over "." over "/".
            foreach (var delim in delims)
            {
                if (valueString.Contains(delim))
                {
                    SquirrelsCommonLogger.WriteLine("   Date contains " + delim, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);

                    delimedValues = valueString.Split(delim[0]);
                }
            }

            // Only exactly three parts, taken as day, month and year in some order, are reordered;
            // two or four parts skip straight to the else branch.
            if (delimedValues != null && delimedValues.Length == 3)
            {       
                string v1 = delimedValues[0];
                string v2 = delimedValues[1];
                string v3 = delimedValues[2];

                // Each pass builds six orderings of the parts joined with this delimiter and reads
                // them with the current culture, so up to 18 strings are tried before giving up.
                foreach (var delim in delims)
                {
                    SquirrelsCommonLogger.WriteLine("   Delim for conversion: " + delim, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);

                    try
                    {
                        // Example: "13/05/2021" splits into "13", "05" and "2021", so the first
                        // candidate is "05/13/2021".
                        result = Convert.ToDateTime(v2 + delim + v1 + delim + v3);
                    }
                    catch (Exception ex1)
                    {
                        SquirrelsCommonLogger.WriteLine("   Unable to convert (M D Y): " + ex1.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
                        result = null;
                    }

                    if (result != null)
                    {   return true;
                    }

                    try
                    {
                        result = Convert.ToDateTime(v1 + delim + v2 + delim + v3);
                    }
                    catch (Exception ex1)
                    {
                        SquirrelsCommonLogger.WriteLine("   Unable to convert (D M Y): " + ex1.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
                        result = null;
                    }

                    if (result != null)
                    {   return true;
                    }

                    try
                    {
                        result = Convert.ToDateTime(v3 + delim + v2 + delim + v1);
                    }
                    catch (Exception ex1)
                    {
                        SquirrelsCommonLogger.WriteLine("   Unable to convert (Y M D): " + ex1.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
                        result = null;
                    }

                    if (result != null)
                    {   return true;
                    }

                    try
                    {
                        result = Convert.ToDateTime(v3 + delim + v1 + delim + v2);
                    }
                    catch (Exception ex1)
                    {
                        SquirrelsCommonLogger.WriteLine("   Unable to convert (Y D M): " + ex1.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
                        result = null;
                    }

                    if (result != null)
                    {   return true;
                    }

                    try
                    {
                        result = Convert.ToDateTime(v1 + delim + v3 + delim + v2);
                    }
                    catch (Exception ex1)
                    {
                        SquirrelsCommonLogger.WriteLine("   Unable to convert (D Y M): " + ex1.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
                        result = null;
                    }

                    if (result != null)
                    {   return true;
                    }

                    try
                    {
                        result = Convert.ToDateTime(v2 + delim + v3 + delim + v1);
                    }
                    catch (Exception ex1)
                    {
                        SquirrelsCommonLogger.WriteLine("   Unable to convert (M Y D): " + ex1.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
                        result = null;
                    }

                    if (result != null)
                    {   return true;
                    }
                }
            }
            else
            {   SquirrelsCommonLogger.WriteLine("   Too many delimited values to convert into date: " + valueString, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);

                return false;
            }

            // Reached only when all 18 candidates failed, so result is null and false is returned.
            return (result != null);
        }

        /// <summary>
        /// On success result holds the parsed number; on any failure it stays NaN, which is also
        /// what the return value checks.
        /// </summary>
        public static bool TryParseDouble(object value, out double result)
        {
            result = double.NaN;

            if (value == null)
            {   return false;
            }

            if (!CheckValueTypeForConversion(value.GetType(), typeof(double)))
            {   return false;
            }

            string valueString = value.ToString();

            try
            {
                double tempResult = double.NaN;
                double nanResult = tempResult;

                // Parsing uses the current culture, so the decimal separator depends on the
                // machine; "3.5" reads as 3.5 only where "." is the decimal mark.
                if (double.TryParse(valueString, out tempResult))
                {
                    if (tempResult == nanResult)
                    {
                        if (tempResult.ToString() == value.ToString())
                        {   result = tempResult;
                        }
                    }
                    else
                    {   result = tempResult;
                    }
                }
            }
            catch (Exception)
            {
                result = double.NaN;
            }

            // False when no number was read; result then stays NaN.
            return !double.IsNaN(result);
        }

        /// <summary>
        /// The fallback is written to result first and comes back unchanged on null input, a
        /// refused type, or text that is not an integer.
        /// </summary>
        public static bool TryParseInt(object value, int defaultValue, out int result)
        {
            result = defaultValue;

            if (value == null)
            {   return false;
            }

            if (!CheckValueTypeForConversion(value.GetType(), typeof(int?)))
            {   return false;
            }

            string valueString = value.ToString();

            try
            {
                int tempResult;

                if (int.TryParse(valueString, out tempResult))
                {
                    // int.MinValue is accepted only when the text is exactly its canonical form,
                    // so "-2147483648" passes but the same number with spaces or a leading "+"
                    // does not.
                    if (tempResult == int.MinValue)
                    {
                        if (tempResult.ToString() == valueString)
                        {   result = tempResult;
                        }
                    }
                    else
                    {   result = tempResult;
                    }
                }
            }
            catch (Exception)
            {   result = defaultValue;
            }

            if (result != defaultValue)
            {   return true;
            }

            return false;
        }

        /// <summary>
        /// Reads a Thickness from text in one of three forms: a single number for all sides, "h,v"
        /// for left/right and top/bottom, or "left,top,right,bottom". Example: "5, 10" gives
        /// Thickness(5,10,5,10). Any other part count, an empty part or a non-number gives false
        /// and a null result.
        /// </summary>
        public static bool TryParseMargin(object value, out Thickness? result)
        {
            result = null;

            if (value == null)
            {   return false;
            }

            if (!CheckValueTypeForConversion(value.GetType(), typeof(Thickness?)))
            {   return false;
            }

            string stringValue = value.ToString();

            if (string.IsNullOrEmpty(stringValue))
            {   return false;
            }

            stringValue = stringValue.Trim();

            if (string.IsNullOrEmpty(stringValue))
            {   return false;
            }

            double left = double.NaN;
            double top = double.NaN;
            double right = double.NaN;
            double bottom = double.NaN;

            if (stringValue.Contains(","))
            {
                string[] margins = stringValue.Split(',');

                // Three parts, or five or more, are refused rather than partly used.
                if (margins.Length != 2 && margins.Length != 4)
                {   return false;
                }

                margins[0] = margins[0].Trim();
                margins[1] = margins[1].Trim();

                if (string.IsNullOrEmpty(margins[0]) || string.IsNullOrEmpty(margins[1]))
                {   return false;
                }

                if (!double.TryParse(margins[0], out left) || double.IsNaN(left))
                {   return false;
                }

                if (!double.TryParse(margins[1], out top) || double.IsNaN(top))
                {   return false;
                }

                // The two-part form mirrors the values: left is copied to right and top to bottom.
                if (margins.Length == 2)
                {
                    right = left;
                    bottom = top;
                }
                else
                {
                    margins[2] = margins[2].Trim();
                    margins[3] = margins[3].Trim();

                    if (string.IsNullOrEmpty(margins[2]) || string.IsNullOrEmpty(margins[3]))
                    {   return false;
                    }

                    if (!double.TryParse(margins[2], out right) || double.IsNaN(right))
                    {   return false;
                    }

                    if (!double.TryParse(margins[3], out bottom) || double.IsNaN(bottom))
                    {   return false;
                    }
                }
            }
            else
            {
                // No comma means one number applied to all four sides, so "8" gives
                // Thickness(8,8,8,8).
                if (!double.TryParse(stringValue, out left) || double.IsNaN(left))
                {   return false;
                }

                top = left;
                right = left;
                bottom = left;
            }

            // Every side has passed a NaN check by this point, so this builds the Thickness on
            // every path that gets here.
            if (!double.IsNaN(left) && !double.IsNaN(right) && !double.IsNaN(top) && !double.IsNaN(bottom))
            {   result = new Thickness(left,top,right,bottom);
            }

            if (result != null)
            {   return true;
            }

            return false;
        }

        /// <summary>
        /// Same parsing as TryParseInt, but failure is marked by a null result instead of a
        /// fallback, so any integer, zero included, returns true.
        /// </summary>
        public static bool TryParseNullableInt(object value, out int? result)
        {
            result = null;

            if (value == null)
            {   return false;
            }

            if (!CheckValueTypeForConversion(value.GetType(), typeof(int?)))
            {   return false;
            }

            string valueString = value.ToString();

            try
            {
                int tempResult;

                if (int.TryParse(valueString, out tempResult))
                {
                    if (tempResult == int.MinValue)
                    {
                        if (tempResult.ToString() == valueString)
                        {   result = tempResult;
                        }
                    }
                    else
                    {   result = tempResult;
                    }
                }
            }
            catch (Exception)
            {   result = null;
            }

            if (result != null)
            {   return true;
            }

            return false;
        }
    }
}
