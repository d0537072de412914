/*
 * Lets callers list a type's public properties while leaving out those marked with
 * SkipPropertyAttribute. Test and Program.Main exercise this by printing the names of Test's
 * properties, which prints only "One".
 */
using System;
using System.Linq;
using System.Reflection;

namespace iService.Helpers
{
    public class SkipPropertyAttribute : Attribute
    {
    }

    public static class TypeExtensions
    {
        public static PropertyInfo[] GetFilteredProperties(this Type type)
        {
            // Filtering runs per property through Attribute.IsDefined, so only the marked
            // properties are dropped.
            return type.GetProperties().Where(pi => !Attribute.IsDefined(pi, typeof(SkipPropertyAttribute))).ToArray();
        }
    }

    public class Test
    {
        public string One { get; set; }

        [SkipPropertyAttribute] 
        public string Two { get; set; }
    }

    class Program
    {
        static void Main(string[] args)
        {
            var ss = new Test();
            foreach (var property in ss.GetType().GetFilteredProperties())
            {
                Console.WriteLine(property.Name);
            }

            Console.ReadKey();
        }
    }
}
