using QuaraRia.Models;
using System;
using System.Collections.Generic;

namespace QuaraRia.ViewModels
{
	/// <summary>
	/// One step of a machined hole: its geometry, the standard applied to it, pre-drill flags and
	/// an optional added chamfer, each with its own machining cycle.
	/// </summary>
	public class HoleStepInfoAssign
	{
		public int Step { get; set; }			//번호
		public string StepComment { get; set; }					// 각 단의 설명
		public int StepStandardId { get; set; }					//각 단의 ID
		public string StepStandardType { get; set; }				//각 단의 Type
		public string StepStandard { get; set; }					//각 단의 StandardName
		public double DiamTop { get; set; }						//각 단의 상단 지경
		public double DiamBtm { get; set; }						//각 단의 하단 지경
		public double PredrillDiam { get; set; }               //Predrill 사용 유무에 따른 지경값은 다를수 있음.
		public double FinishDiam { get; set; }                 //Finish 지경
		public double StepDepth { get; set; }					//각 단의 깊이
		public double Taper_Angle { get; set; }				//각 단의 Taper각
		public double Tip_Angle { get; set; }					//각 단의 Tip각
		public double StepTop_X { get; set; }					//각 단의 상단위치(중심x)
		public double StepTop_Y { get; set; }					//각 단의 상단위치(중심y)
		public double StepTop_Z { get; set; }					//각 단의 상단위치(중심z)
		public double StepBtm_X { get; set; }					//각 단의 하단위치(중심x)
		public double StepBtm_Y { get; set; }					//각 단의 하단위치(중심y)
		public double StepBtm_Z { get; set; }					//각 단의 하단위치(중심z)
		public double CumuloDepth { get; set; }				//각 단별 누적 깊이		
		public bool IsHoleStart { get; set; }					//각 단의 작업 시작위치 여부
		public bool IsHoleEnd { get; set; }						//각 단의 작업 끝 위치 여부
		public bool IsSpotFace { get; set; }					//Spotface 작업
		public List<HoleStepFace> StepFaces { get; set; }		// 단별 Faces 정보
		public StandardAssign StepStdValue { get; set; }
		public bool StepIsPredrillDiam { get; set; }				// 정의 홀 Step 의 Pre-Drill Diameter
		public bool StepIsPredrillDepth { get; set; }				// 정의 홀 Step 의 Pre-Drill Depth
		public FeatureAssign StepCycle { get; set; }
		public bool StepAddChamf { get; set; }				//각 단에서의 Chamfer 여부
		public int AddChamfStandardId { get; set; }					//Chamfer 단인 경우 해당하는 Standard ID
		public string AddChamfStandard { get; set; }              //Chamfer 단인 경우 해당하는 Standard name
		public StandardAssign AddChamfStdValue { get; set; }	//Chamfer 단인 경우 해당하는 Standard의 Value
		public FeatureAssign AddChamferCycle { get; set; }
		/// <summary>
		/// Every reference field gets a non-null value, so a new instance can be read without null
		/// checks.
		/// </summary>
		public HoleStepInfoAssign()
		{
			this.Step = 0;
			DiamTop = 0;
			DiamBtm = 0;
			PredrillDiam = 0;
			FinishDiam = 0;
			StepDepth= 0;
			Taper_Angle= 0;
			Tip_Angle= 0;
			this.StepTop_X = this.StepTop_Y = this.StepTop_Z = 0;
            this.StepBtm_X = this.StepBtm_Y = this.StepBtm_Z = 0;
			this.CumuloDepth = 0;

            this.IsHoleStart = false;
			this.IsHoleEnd = false;
			this.IsSpotFace = false;
			this.StepFaces = new List<HoleStepFace>();

			this.StepComment = "";
			this.StepStandardId = 0;
			this.StepStandardType = "";
            this.StepStandard = "";
            this.StepStdValue = new StandardAssign();
			this.StepIsPredrillDiam = false;
			this.StepIsPredrillDepth = false;
			this.StepCycle = new FeatureAssign();

			this.StepAddChamf = false;
			this.AddChamfStandardId = 0;
			this.AddChamfStandard = "";
			this.AddChamfStdValue = new StandardAssign();
			this.AddChamferCycle = new FeatureAssign();
		}

		/// <summary>
		/// Combines the measured step geometry from hlstep with the step definition in defhl and
		/// the standard values found in stdItems.
		/// </summary>
		public HoleStepInfoAssign(DefineHole defhl, HoleStepInfo hlstep, List<StandardItem> stdItems)
		{
			this.Step = hlstep.step;
			DiamTop = hlstep.diamtop;
			DiamBtm = hlstep.diambtm;
			StepDepth = hlstep.depth;
			Taper_Angle = hlstep.taper_angle;
			Tip_Angle = hlstep.tip_angle;
			this.StepTop_X = hlstep.steptop_X;
			this.StepTop_Y = hlstep.steptop_Y;
			this.StepTop_Z = hlstep.steptop_Z;
			this.StepBtm_X = hlstep.stepbtm_X;
			this.StepBtm_Y = hlstep.stepbtm_Y;
			this.StepBtm_Z = hlstep.stepbtm_Z;
			this.CumuloDepth = hlstep.CumuloDepth;

			this.IsHoleStart = hlstep.IsHoleStart;
			this.IsHoleEnd = hlstep.IsHoleEnd;
			this.IsSpotFace = hlstep.IsSpotFace;
			// StepFaces shares the same list instance as hlstep.stepfaces, so adding or removing
			// faces on either object shows up on the other.
			this.StepFaces = hlstep.stepfaces;

			// Step is 1-based while hole_step is indexed from 0, so step 1 reads hole_step[0]; a
			// Step of 0 or one past the defined steps throws ArgumentOutOfRangeException.
			int istep = this.Step - 1;
            DefineStep curstep = defhl.hole_step[istep];
			StepComment = curstep.step_comment;
			StepStandardId = curstep.step_standard_id;
			StepStandardType = curstep.step_standard_type; 
			StepStandard = curstep.step_standard;
			StepIsPredrillDiam = curstep.step_is_predrill_diam;
			StepIsPredrillDepth = curstep.step_is_predrill_depth;

            // The standard value must be resolved before PredrillDiam, FinishDiam and StepCycle,
            // because all three read from StepStdValue.
            this.StepStdValue = StandardAssign.GetHoleStandardValue(this, false, this.StepStandardId, stdItems);
            PredrillDiam = StepStdValue.PreDrill_Diam;              //제조특성표준값에서 지경을 가져옴.
            FinishDiam = StepStdValue.Diam;

			StepCycle = new FeatureAssign(curstep.step_feature, hlstep, this.StepStdValue);

			StepAddChamf = curstep.step_add_chamf;
			AddChamfStandardId = curstep.add_chamf_standard_id;
			AddChamfStandard = curstep.add_chamf_standard;
			// When StepAddChamf is false, AddChamfStdValue is never assigned here and stays null,
			// so AddChamferCycle below is built with a null standard value.
			if (StepAddChamf)
			{
				AddChamfStdValue = StandardAssign.GetHoleStandardValue(this, true, this.AddChamfStandardId, stdItems);
			}
			// The chamfer cycle is always created, even for steps without an added chamfer.
			AddChamferCycle = new FeatureAssign(curstep.add_chamfer_cycle, hlstep, this.AddChamfStdValue);
		}

		/// <summary>
		/// Builds a step from geometry alone, with no hole definition or standards, so every
		/// standard, pre-drill and chamfer field is reset to its empty state.
		/// </summary>
		public HoleStepInfoAssign(HoleStepInfo hlstep)
		{
			this.Step = hlstep.step;
			DiamTop = hlstep.diamtop;
			DiamBtm = hlstep.diambtm;
			StepDepth = hlstep.depth;
			Taper_Angle = hlstep.taper_angle;
			Tip_Angle = hlstep.tip_angle;
			this.StepTop_X = hlstep.steptop_X;
			this.StepTop_Y = hlstep.steptop_Y;
			this.StepTop_Z = hlstep.steptop_Z;
			this.StepBtm_X = hlstep.stepbtm_X;
			this.StepBtm_Y = hlstep.stepbtm_Y;
			this.StepBtm_Z = hlstep.stepbtm_Z;
			this.CumuloDepth = hlstep.CumuloDepth;

			this.IsHoleStart = hlstep.IsHoleStart;
			this.IsHoleEnd = hlstep.IsHoleEnd;
			this.IsSpotFace = hlstep.IsSpotFace;
			// Shares the list with hlstep, as in the other constructor.
			this.StepFaces = hlstep.stepfaces;

			//해당 단별 Comment / Standard / Standard type 은 empty 상태
			StepComment = null;
			StepStandardId = 0;
			StepStandardType = null;
			StepStandard = null;
			this.StepStdValue = new StandardAssign();
			this.PredrillDiam = 0;
			this.FinishDiam = 0;
			this.StepIsPredrillDiam = false;
			this.StepIsPredrillDepth = false;
			StepCycle = new FeatureAssign();

			StepAddChamf = false;
			AddChamfStandardId = 0;
			AddChamfStandard = null;
			AddChamfStdValue = new StandardAssign();
			AddChamferCycle = new FeatureAssign();
		}
	}
}
