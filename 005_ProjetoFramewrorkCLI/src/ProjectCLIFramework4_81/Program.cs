using ProjetoFramewrorkCLI;
using ProjetoFramewrorkCLI.infraestrutura;
using parser;

namespace ProjectCLIFramework4_81
{
	class Program
	{
		static void Main(string[] args)
		{
			
		}
		
	}
}
