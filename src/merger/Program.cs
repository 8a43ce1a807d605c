/*
 * Concatenates the text of every file in a subdirectory of the working directory and writes it to
 * one file in that directory's parent. Files whose names begin with two underscores are skipped.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace merger
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Falsche oder keine Parameter angegeben. 1=> merge_filename, 2=> directory_name (not recursive)");
                return;
            }

            var mergedfile = args[0];
            var dir = args[1];
            var mergedcontent = String.Empty;

            if (!Directory.Exists(Directory.GetCurrentDirectory() + "\\" + dir))
            {
                Console.WriteLine("Directory not found.");
                return;
            }

            foreach (var file in Directory.GetFiles(Directory.GetCurrentDirectory() + "\\" + dir))
            {
                // Each included file is preceded by a newline, so the output starts with a blank
                // line.
                if (!Regex.IsMatch(Path.GetFileName(file), "^__"))
                {
                    mergedcontent += "\n";
                    mergedcontent += File.ReadAllText(file);
                }
            }

            // The output lands outside the scanned directory, and File.CreateText replaces any
            // existing file of that name.
            StreamWriter sw = File.CreateText(Directory.GetCurrentDirectory() + "\\" + dir + "\\..\\" + mergedfile);
            sw.Write(mergedcontent);
            sw.Close();

            Console.WriteLine("File created successfully!");
            return;
        }
    }
}
