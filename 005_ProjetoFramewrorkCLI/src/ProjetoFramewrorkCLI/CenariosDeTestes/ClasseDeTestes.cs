/*
 * Manual test scenarios that feed hand-built paths to Utils.ExactDirectory. The constructor runs
 * only the second scenario.
 */
using System;
using ProjetoFramewrorkCLI.infraestrutura;

namespace ProjetoFramewrorkCLI.CenariosDeTestes
{
	public class ClasseDeTestes
	{
		public ClasseDeTestes()
		{
			TesteComponentExactDirectory2();
		}

		void TesteComponentExactDirectory1()
		{
			string pathNow = Environment.CurrentDirectory;
			string pathAjusted = pathNow;
			int index = pathNow.IndexOf(@"\");

			if (index > -1) {
				index = index + 1;
				index = pathNow.IndexOf(@"\", index);
				// For "C:\a\b\c", cutting after the second backslash keeps "b\c", which then
				// becomes "..\b\c".
				pathAjusted = pathNow.Substring(index + 1);
				pathAjusted = @"..\" + pathAjusted;
			} 
			string pathExacted = Utils.ExactDirectory(pathAjusted, pathNow);
		}

		void TesteComponentExactDirectory2 ()
		{
			string path = @"\folderTest";
			string pathExacted = Utils.ExactDirectory(path, path);

		}



	}
}
