using System;

namespace parser
{
	public class TemporizadorParaDesempenho {

		// CONTEM OS METHODS PARA INICIALIZAR O 
		// TIMER PARA DESEMPENHO EM CLI TOOLS, NO ENTANTO DESENVOLVIDO EM C#.

		long temporizadorBegin{ get; set; }
		long temporizadorEnd{ get ; set; }

		public TemporizadorParaDesempenho()
		{

		}

		public void Begin()
		{
			temporizadorBegin = TimeActual(DateTime.Now);
		}

		public void End()
		{
			temporizadorEnd = TimeActual(DateTime.Now);
		}

		public long GetTime(){
			// Meaningful only after Begin and End; without End the result is negative.
			return (temporizadorEnd - temporizadorBegin);
		}

		// convert times values in milliseconds unit
		public long TimeActual(DateTime time)
		{
			// One tick is 100 ns, so 25,000,000 ticks give 2500 ms. DateTime.Now follows the wall
			// clock, so clock changes alter the difference.
			return ( time.Ticks / TimeSpan.TicksPerMillisecond );
		}
	}
}
