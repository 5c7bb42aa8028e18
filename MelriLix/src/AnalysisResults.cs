/*
 * A value type that carries one record of result values tagged with the integer IMem, plus the
 * Comp-prefixed values, one of them a string. It has no behaviour: the constructor copies each
 * argument into the field of the same name.
 */
namespace MelriLix
{
	public struct AnalysisResults
	{
		public int    IMem;
		public double Fvx1;
		public double Fvx2;
		public double Fvy1;
		public double Fvy2;
		public double MxMax1;
		public double MxMax2;
		public double MxMaxInt;
		public double MxMin1;
		public double MxMin2;
		public double MyMax1;
		public double MyMax2;
		public double MyMaxInt;
		public double MyMin1;
		public double MyMin2;
		public double AxialComp;
		public double AxialTen;
		public double TorqMax1;
		public double TorqMax2;
		public double CompTransvReinf;
		public int CompNoOfStuds;
		public string CompStudType;
		/// <summary>
		/// Most parameters share their field's name, so `this.` is what reaches the field. The
		/// first four are lower-case fvx1..fvy2, so those four assign without `this.`.
		/// </summary>
		public AnalysisResults(int IMem, 
		        double fvx1,double fvx2,double fvy1,
			    double fvy2,double MxMax1,double MxMax2,
			    double MxMaxInt,double MxMin1,double MxMin2,
			    double MyMax1,double MyMax2,double MyMaxInt,
			    double MyMin1, double MyMin2, double AxialComp, 
			    double AxialTen, double TorqMax1,double TorqMax2,
				double CompTransvReinf, int CompNoOfStuds, string CompStudType)
		{
			// Here the parameter hides the field. A bare `IMem = IMem` would assign the parameter
			// to itself and leave the field unset.
			this.IMem = IMem;
			Fvx1 = fvx1;
			Fvx2 = fvx2;
			Fvy1 = fvy1;
			Fvy2 = fvy2;
			this.MxMax1 = MxMax1;
			this.MxMax2 = MxMax2;
			this.MxMaxInt = MxMaxInt;
			this.MxMin1 = MxMin1;
			this.MxMin2 = MxMin2;
			this.MyMax1 = MyMax1;
			this.MyMax2 = MyMax2;
			this.MyMaxInt = MyMaxInt;
			this.MyMin1 = MyMin1;
			this.MyMin2 = MyMin2;
			this.AxialComp = AxialComp;
			this.AxialTen = AxialTen;
			this.TorqMax1 = TorqMax1;
			this.TorqMax2 = TorqMax2;
			this.CompTransvReinf = CompTransvReinf;
			this.CompNoOfStuds = CompNoOfStuds;
			this.CompStudType = CompStudType;
		}
	}
}
