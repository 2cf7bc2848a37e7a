/*
 * Loads the course catalog for one institution category from a resource file read through
 * Hasher.ReadProtectedText and parses it as XML. From it, it builds the department list, the
 * department names and a deduplicated list of course codes. Lookups search departments in load
 * order, matching department names, department codes and course codes case-insensitively, and
 * ResolveCourseCode falls back to an edit-distance match. Static helpers map category names to
 * enum values, load a subject map from JSON, sort courses and sum their capacity.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using App.Controls;
using Dialogs;
namespace App.Navigation
{
    class ProgramCatalog
    {
        /// <summary>
        /// CategoryNames and CategoryValues are parallel arrays: ParseCategory picks from the
        /// second using the index found in the first, so their order must stay aligned.
        /// </summary>
        public static string[]                      CategoryNames                       = new string[] { StringTable.GetDegreeCategoryName(), StringTable.GetOndCategoryName(), StringTable.GetNceCategoryName(), StringTable.GetIeiCategoryName() };
        public static InstitutionCategory[]         CategoryValues                      = new InstitutionCategory[] { InstitutionCategory.Degree, InstitutionCategory.OND, InstitutionCategory.NCE, InstitutionCategory.IEI };

        public List<Department>                     Departments;
        public InstitutionCategory                  Category;
        public List<string>                         CourseCodes;
        public List<string>                         DepartmentNames;

        public ProgramCatalog(InstitutionCategory category)
        {
            // Category must be set before BuildResourceName runs on the next line, because the
            // file choice depends on it.
            Category                                = category;
            var content                             = Hasher.ReadProtectedText(BuildResourceName(), StringTable.GetString3(), null);
            System.Xml.Linq.XDocument document      = null;
            // The raw text is parsed first. On any exception it is parsed once more after invalid
            // XML characters are stripped, and a second failure propagates to the caller.
            try
            {
                document                            = System.Xml.Linq.XDocument.Parse(content);
            }
            catch
            {
                document                            = System.Xml.Linq.XDocument.Parse(StringHelpers.StripInvalidXmlChars(content));
            }
            var root                                = document.Root;
            Departments                             = new List<Department>();
            DepartmentNames                         = new List<string>();
            CourseCodes                             = new List<string>();
            foreach (var departmentElement in root.Elements(StringTable.GetDepartmentTag()))
            {
                var department                      = new Department(departmentElement);
                Departments.Add(department);
                DepartmentNames.Add(department.Name);
                CourseCodes.AddRange(department.GetCourseCodes());
            }
            // Distinct is case-sensitive, so codes that differ only in case remain separate
            // entries.
            CourseCodes                             = CourseCodes.Distinct().ToList();
        }

        /// <summary>
        /// Picks the resource file for the category under the resource directory; IEI and any other
        /// value take the last branch.
        /// </summary>
        public string BuildResourceName()
        {
            var path                                = StringHelpers.CombinePaths(new string[] { AppState.ResourceDirectory });
            if (Category.Equals(InstitutionCategory.Degree))
            {
                path                                = StringHelpers.CombinePaths(new string[] { path, AppState.SettingsFileName });
            }
            else if (Category.Equals(InstitutionCategory.OND))
            {
                path                                = StringHelpers.CombinePaths(new string[] { path, AppState.ConfigFileName });
            }
            else if (Category.Equals(InstitutionCategory.NCE))
            {
                path                                = StringHelpers.CombinePaths(new string[] { path, AppState.DatabaseFileName });
            }
            else
            {
                path                                = StringHelpers.CombinePaths(new string[] { path, AppState.LogFileName });
            }

            return path;
        }
        public bool HasCourseCode(string code)
        {
            code = code.ToLower();
            foreach (var existing in CourseCodes)
            {
                if (existing.ToLower().Equals(code))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Matches either the department name or its code, ignoring case.
        /// </summary>
        public bool HasDepartment(string name)
        {
            name = name.ToLower();
            foreach (var department in Departments)
            {
                if (department.Name.ToLower().Equals(name) || department.Code.ToLower().Equals(name))
                {
                    return true;
                }
            }
            return false;
        }
        public Department FindDepartment(string name)
        {
            name = name.ToLower();
            foreach (var department in Departments)
            {
                if (department.Name.ToLower().Equals(name) || department.Code.ToLower().Equals(name))
                {
                    return department;
                }
            }
            return null;
        }
        /// <summary>
        /// Concatenates every department's XML inside rootTag, with no attributes on the root.
        /// </summary>
        public string Export(string rootTag = "xml")
        {
            var body                                = StringTable.GetString3();
            foreach (var department in Departments)
            {
                body                               += department.ToXml();
            }
            return ReportCatalog.FormatTag(rootTag, body, null);
        }
        /// <summary>
        /// Returns the first department whose name or code matches and that also contains the
        /// course. A matching department without the course does not stop the search.
        /// </summary>
        public Department FindDepartmentWithCourse(string name, string courseCode)
        {
            name = name.ToLower();
            foreach (var department in Departments)
            {
                if (department.Name.ToLower().Equals(name) || department.Code.ToLower().Equals(name))
                {
                    if (department.HasCourse(courseCode))
                    {
                        return department;
                    }
                }
            }
            return null;
        }
        public List<Department> FindDepartments(string courseCode)
        {
            var result                              = new List<Department>();
            foreach (var department in Departments)
            {
                if (department.HasCourse(courseCode))
                {
                    result.Add(department);
                }
            }
            return result;
        }
        /// <summary>
        /// Matches by course code, not by title, and returns the course from the first department
        /// that has it.
        /// </summary>
        public Course FindCourseByName(string courseCode)
        {
            foreach (var department in Departments)
            {
                if (department.HasCourse(courseCode))
                {
                    return department.FindCourse(courseCode);
                }
            }
            return null;
        }
        /// <summary>
        /// Collects at most one course per department, in department order, then sorts in place
        /// when asked.
        /// </summary>
        public List<Course> FindCourses(string courseCode, bool sort)
        {
            var result                              = new List<Course>();
            foreach (var department in Departments)
            {
                var course                          = department.FindCourse(courseCode);
                if (course != null)
                {
                    result.Add(course);
                }
            }
            if (sort)
            {
                SortCourses(result);
            }
            return result;
        }
        /// <summary>
        /// Sorts in place, descending by Level, then by GetWeight, then by Capacity. Example: of
        /// levels 3 and 1, the level-3 course comes first; at equal level and weight, capacity 200
        /// comes before 80. List.Sort is unstable, so fully equal courses may end up in any order.
        /// </summary>
        public static void SortCourses(List<Course> courses)
        {
            courses.Sort((first, second) =>
            {
                var firstLevel                      = first.Level;
                var secondLevel                     = second.Level;
                if (firstLevel == secondLevel)
                {
                    var firstWeight                 = first.GetWeight();
                    var secondWeight                = second.GetWeight();
                    if (firstWeight == secondWeight)
                    {
                        return -1 * first.Capacity.CompareTo(second.Capacity);
                    }
                    return -1 * firstWeight.CompareTo(secondWeight);
                }
                return -firstLevel.CompareTo(secondLevel);
            });
        }

        public string ResolveCourseCode(string name)
        {
            // An exact case-insensitive hit returns the input unchanged, keeping its casing.
            if (HasCourseCode(name))
            {
                return name;
            }
            var pattern                             = new Regex(StringTable.GetString279());
            var replacement                         = StringTable.GetString3();
            // The input and every candidate are normalized with the same pattern and replacement
            // before comparison.
            var normalized                          = pattern.Replace(name.ToLower(), replacement);
            var bestDistance                        = 100;
            var bestCode                            = StringTable.GetString3();
            var bestNormalized                      = StringTable.GetString3();
            foreach (var code in CourseCodes)
            {
                var candidate                       = pattern.Replace(code.ToLower(), replacement);
                // A normalized equality returns the catalog's own code immediately.
                if (candidate.Equals(normalized))
                {
                    return code;
                }
                var distance                        = TextTools.ComputeEditDistance(normalized, candidate);
                // The strict less-than keeps the earlier code when two distances tie.
                if (distance < bestDistance)
                {
                    bestDistance                    = distance;
                    bestCode                        = code;
                    bestNormalized                  = candidate;
                }
            }
            // The closest code is accepted only if its distance is below half the candidate's
            // normalized length, using integer division. Example: a candidate of length 7 gives 3,
            // so distances up to 2 are accepted. Otherwise the input is returned as given.
            if (bestDistance < bestNormalized.Length / 2)
            {
                return bestCode;
            }
            return name;
        }
        public static InstitutionCategory ParseCategory(string name)
        {
            // The name must be found in CategoryNames, and its index selects the matching entry of
            // CategoryValues.
            var index                               = EnumerableExtensions.IndexOf(CategoryNames, name);
            return CategoryValues[index];
        }
        public static Dictionary<string, string[]> LoadSubjectMap()
        {
            // Reads the JSON file named by DefaultLanguage from the resource directory and
            // deserializes it into a map from key to string array.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string[]>>(Hasher.ReadProtectedText(StringHelpers.CombinePaths(new string[] { AppState.ResourceDirectory, AppState.DefaultLanguage }), StringTable.GetString3(), null));
        }
        public static int TotalCapacity(List<Course> courses)
        {
            // An empty list returns 0.
            var total                               = 0;
            foreach (var course in courses)
            {
                total                              += course.Capacity;
            }
            return total;
        }

        /// <summary>
        /// Each enum value equals its position in CategoryValues and CategoryNames.
        /// </summary>
        public enum InstitutionCategory
        { 
            Degree = 0, OND = 1, NCE = 2, IEI = 3
        };
    }
}
