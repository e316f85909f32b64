/*
 * Reports, per repository, how many megabytes of binary and text revisions were created after a
 * given date. Main lists repositories through the cm command line, runs one cm find per
 * repository, sums the printed revision sizes and prints one comma-separated line per repository.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Codice.CmdRunner;

namespace plasticdatabasegrowth
{
    class Program
    {
        const string LREP_COMMAND = "cm lrep --format={1}";
        /// <summary>
        /// Doubled braces survive string.Format as the literal {size}, so cm prints one byte count
        /// per line; {0} and {1} take the date and repository name inside quoted query text.
        /// </summary>
        const string GET_REVS_SIZE_COMMAND = "cm find \"revs where date > '{0}' and (type='bin' or type='txt')\" --format={{size}} on repository '{1}' --nototal";

        static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: plasticdatabasegrowth.exe since_date" + Environment.NewLine +
                                  "Example: plasticdatabasegrowth.exe 01/01/2018");
                return;
            }

            Hashtable repositoriesSize = new Hashtable();

            string sinceDate = args[0];
            string repositories = CmdRunner.ExecuteCommandWithStringResult(LREP_COMMAND, Environment.CurrentDirectory);
            string[] reposArray = Regex.Split(repositories, "\n");

            foreach (string repository in reposArray)
            {
                if (repository == string.Empty)
                    continue;

                int size = GetRepositoryRevisionsSize(repository, sinceDate);
                // Hashtable.Add throws if the same repository line appears twice.
                repositoriesSize.Add(repository, size);
            }

            Console.WriteLine("Repository Name, Size (MB) growth since " + sinceDate);

            // Hashtable enumeration does not follow insertion order, so rows may not match the
            // order of the repository listing.
            foreach (DictionaryEntry repo in repositoriesSize)
                Console.WriteLine(string.Format("{0},{1}", repo.Key, repo.Value));
        }

        static int GetRepositoryRevisionsSize(string repoName, string sinceDate)
        {
            int size = 0;
            string sizeInBytes = CmdRunner.ExecuteCommandWithStringResult(
                string.Format(GET_REVS_SIZE_COMMAND, RemoveQuotes(sinceDate), RemoveQuotes(repoName)),
                Environment.CurrentDirectory);

            string[] sizes = Regex.Split(sizeInBytes, "\n");

            try
            {
                // A line that long.Parse rejects throws here, so the repository is reported as 0
                // with a warning.
                size = GetRevSizeSum(sizes);
            }
            catch (Exception)
            {
                Console.WriteLine("WARNING: Problem found processing " + repoName + " revisions.");
            }

            return size;
        }

        static string RemoveQuotes(string value)
        {
            if (value == null)
                return value;

            // Quotes are stripped so that a value cannot close the quoted query text it is
            // inserted into.
            return value.Replace("'", string.Empty).Replace("\"", string.Empty);
        }

        static int GetRevSizeSum(string[] revSizes)
        {
            long totalBytes = 0;

            foreach (string revSize in revSizes)
            {
                if (revSize == string.Empty)
                    continue;

                totalBytes += long.Parse(revSize);
            }

            // Integer division truncates, so 3,500,000 bytes gives 3 MB.
            return (int)(totalBytes / 1024 / 1024);
        }
    }
}
