/*
 * Growable int, float and double arrays that append one value per call, plus a plain three-float
 * vector. The int and float lists copy into an array one slot longer on every append. The double
 * list grows by 100 slots when full, and keeps a second cursor that overwrites stored values in
 * order.
 */
namespace SpaceExplorer {
	using System.Windows.Forms;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;
	
	public class Vector{
		public float dX;
		public float dY;
		public float dZ;
		//Default constructor
		public Vector(){
		 }
	}
	
	class DataList{
		public int[] List;
		public void GenerateDT(int Val){
			if(List==null){List=new int[1];}
			else{
				int[] temp = List;
				List = new int[List.Length+1];
				for(int x=0; x<temp.Length; ++x)	{List[x] = temp[x];}
			}
			List[List.Length-1] = Val;
		}
	}
	
	class DataListF{
		public float[] List;
		public void GenerateDT(float Val){
			if(List==null){
				List=new float[1];
			}else{
				float[] temp = List;
				List = new float[List.Length+1];
				for(int x=0; x<temp.Length; ++x)	{List[x] = temp[x];}
			}
			List[List.Length-1] = Val;
		}
	}
	class DataListD{
		public int Cnt=0;		//Var used to add data to the NEW array dynamically
		public int Cntt=0;	//Var used to update the data only
		public double[] List;
		public void GenerateDT(double Val){
			if(List==null){List=new double[1];}
			//100 extra room = way to go
			else if(Cnt>=List.Length){
				double[] temp = List;
				List = new double[List.Length+100];
				for(int x=0; x<temp.Length; ++x)	{List[x] = temp[x];}
			}
			List[Cnt] = Val;
			++Cnt;
		}
		/// <summary>
		/// Starts at index 0 and does not look at Cnt, so it writes over earlier values in order.
		/// </summary>
		public void UpdateDT(double Val){
			List[Cntt] = Val;
			++Cntt;
		}
	}

}
