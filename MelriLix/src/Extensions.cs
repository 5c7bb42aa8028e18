/*
 * Extension helpers for reading SqlDataReader columns without exceptions, and for reading and
 * setting Revit parameters by built-in id or by name. Name lookups copy the ParameterSet into a
 * list and match the trimmed name case-insensitively together with the storage type, taking the
 * first hit. Setters return false instead of throwing when nothing matches or the parameter is
 * read-only, while the plural setters ignore those results.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace MelriLix

{
    internal static class Extensions
    {
        /// <summary>
        /// GetOrdinal throws when no column has the name; that case becomes false, with ordinal
        /// left at -1.
        /// </summary>
        public static bool TryGetOrdinal(this SqlDataReader sdr, string name, out int ordinal)
        {
            ordinal = -1;
            try
            {
                ordinal = sdr.GetOrdinal(name);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool TryGetString(this SqlDataReader sdr, int i, out string value)
        {
            // A DB null or a failed read returns false with value left as the empty string, so
            // callers must check the result rather than the value.
            value = "";
            try
            {
                if (sdr.IsDBNull(i))
                {
                    return false;
                }
                value = sdr.GetString(i);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool TryGetInt(this SqlDataReader sdr, int i, out int value)
        {
            // A null column and a non-integer column both end here with -1 and false; GetInt32
            // throws on a type mismatch, and that exception is caught.
            value = -1;
            try
            {
                if (sdr.IsDBNull(i))
                {
                    return false;
                }
                value = sdr.GetInt32(i);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool GetParameter(this FamilyInstance instance, BuiltInParameter parameterId, out Parameter parameter)
        {
            // get_Parameter returns null when the instance lacks that built-in parameter, which
            // becomes false here.
            parameter = instance.get_Parameter(parameterId);
            return parameter != null;
        }

        public static bool SetParameter(this FamilyInstance instance, ElementId id, BuiltInParameter parameterId)
        {
            if (!instance.GetParameter(parameterId, out Parameter param)) return false;
            // Read-only parameters are reported as false before Set is attempted.
            if (param.IsReadOnly) return false;
            return param.Set(id);
        }

        public static bool SetParameter(this FamilyInstance instance, double value, BuiltInParameter parameterId)
        {
            if (!instance.GetParameter(parameterId, out Parameter param)) return false;
            if (param.IsReadOnly) return false;
            return param.Set(value);
        }

        /// <summary>
        /// Name-based overloads pick the parameter whose storage type fits the value, so a name
        /// shared by parameters of different storage resolves by the value's type.
        /// </summary>
        public static bool SetParameter(this FamilyInstance instance, ElementId value, string name)
        {
            return instance.Parameters.TrySetValue(name, value);
        }

        public static bool SetParameter(this FamilyInstance instance, double value, string name)
        {
            return instance.Parameters.TrySetValue(name, value);
        }

        public static bool SetParameter(this FamilyInstance instance, string value, string name)
        {
            return instance.Parameters.TrySetValue(name, value);
        }

        /// <summary>
        /// Each name is tried independently; a failure on one name neither stops the others nor is
        /// reported.
        /// </summary>
        public static void SetParameters(this FamilyInstance instance, ElementId value, params string[] names)
        {
            foreach (var name in names)
            {
                instance.Parameters.TrySetValue(name, value);
            }
        }

        public static void SetParameters(this FamilyInstance instance, double value, params string[] names)
        {
            foreach (var name in names)
            {
                instance.Parameters.TrySetValue(name, value);
            }
        }

        public static void SetParameters(this FamilyInstance instance, int value, params string[] names)
        {
            foreach (var name in names)
            {
                instance.Parameters.TrySetValue(name, value);
            }
        }

        /// <summary>
        /// ParameterSet is only enumerable, so it is copied into a list to allow LINQ queries over
        /// it.
        /// </summary>
        public static List<Parameter> ToList(this ParameterSet parameterSet)
        {
            var list = new List<Parameter>();
            foreach (Parameter parameter in parameterSet)
            {
                list.Add(parameter);
            }
            return list;
        }

        public static bool TrySetValue(this ParameterSet parameterSet, string name, ElementId value)
        {
            // When several parameters share the name and ElementId storage, the first one in set
            // order is the one written.
            var parameter = parameterSet.ToList().Where(x => x.Definition.Name.EqualsIgnoreCase(name) && x.StorageType == StorageType.ElementId)
                .FirstOrDefault();
            if (parameter == null) return false;
            if (parameter.IsReadOnly) return false;
            return parameter.Set(value);
        }

        public static bool TrySetValue(this ParameterSet parameterSet, string name, bool value)
        {
            var parameter = parameterSet.ToList().Where(x => x.Definition.Name.EqualsIgnoreCase(name) && x.StorageType == StorageType.Integer)
                .FirstOrDefault();
            if (parameter == null) return false;
            if (parameter.IsReadOnly) return false;
            // Booleans are written to integer-stored parameters as 1 or 0.
            return parameter.Set(Convert.ToInt32(value));
        }

        public static bool TrySetValue(this ParameterSet parameterSet, string name, double value)
        {
            var parameter = parameterSet.ToList().Where(x => x.Definition.Name.EqualsIgnoreCase(name) && x.StorageType == StorageType.Double)
                .FirstOrDefault();
            if (parameter == null) return false;
            if (parameter.IsReadOnly) return false;
            return parameter.Set(value);
        }

        public static bool TrySetValue(this ParameterSet parameterSet, string name, int value)
        {
            var parameter = parameterSet.ToList().Where(x => x.Definition.Name.EqualsIgnoreCase(name) && x.StorageType == StorageType.Integer)
                .FirstOrDefault();
            if (parameter == null) return false;
            if (parameter.IsReadOnly) return false;
            return parameter.Set(value);
        }

        public static bool TrySetValue(this ParameterSet parameterSet, string name, string value)
        {
            var parameter = parameterSet.ToList().Where(x => x.Definition.Name.EqualsIgnoreCase(name) && x.StorageType == StorageType.String)
                .FirstOrDefault();
            if (parameter == null) return false;
            if (parameter.IsReadOnly) return false;
            return parameter.Set(value);
        }

        /// <summary>
        /// Only presence is checked here, so a read-only parameter still returns true; when no
        /// match exists, value stays 0.
        /// </summary>
        public static bool TryGetValue(this ParameterSet parameterSet, string name, out double value)
        {
            value = 0;
            bool success = false;
            var parameter = parameterSet.ToList().Where(x => x.Definition.Name.EqualsIgnoreCase(name) && x.StorageType == StorageType.Double)
              .FirstOrDefault();
            if (parameter != null)
            {
                value = parameter.AsDouble();
                success = true;
            }
            return success;
        }

        public static bool TryGetValue(this ParameterSet parameterSet, string name, out bool value)
        {
            value = false;
            bool success = false;
            var parameter = parameterSet.ToList().Where(x => x.Definition.Name.EqualsIgnoreCase(name) && x.StorageType == StorageType.Integer)
              .FirstOrDefault();
            if (parameter != null)
            {
                // Any nonzero integer reads as true, for example 2 gives true and 0 gives false.
                value = Convert.ToBoolean(parameter.AsInteger());
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Matches on name and storage type only, regardless of whether the parameter is read-only.
        /// </summary>
        public static bool HasMatchingRecord(this ParameterSet parameterSet, string name, StorageType storage)
        {
            return parameterSet.ToList().Any(x => x.Definition.Name.EqualsIgnoreCase(name) && x.StorageType == storage);
        }

        public static bool EqualsIgnoreCase(this string a, string value)
        {
            // Both sides are trimmed before comparing, so " Beam " matches "beam"; a blank left
            // side matches only a blank right side, for example "" against "  ".
            if (string.IsNullOrWhiteSpace(a)) return string.IsNullOrWhiteSpace(value.Trim());
            return a.Trim().Equals(value.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        public static bool StartsWithIgnoreCase(this string a, string value)
        {
            // Only the left side is trimmed: " Steel S355" starts with "steel", but "Steel" does
            // not start with " steel".
            return a.Trim().StartsWith(value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
