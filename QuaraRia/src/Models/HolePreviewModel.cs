/*
 * Builds the hole-definition preview in two stages: DrawingHolePreviewInHoleDefinition turns each
 * hole step into a HoleStepInfoAssign whose diameters and depths are fixed preview sizes in
 * pixels, not the defined dimensions. SetHolePreviewPolygonPointCollection then turns one such
 * step into an outline scaled by a preview rate. The outline is symmetric about x = 0 with depth
 * growing in +Y, and traces the left wall downward, across the bottom or drill tip, then the right
 * wall upward. Where the last step ends in a point, the tip corner comes from LineIntersection,
 * which intersects two lines given as a point and an angle in degrees.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using QuaraRia.ViewModels;

namespace QuaraRia.Models
{
	public class HolePreviewModel
	{
		/// <summary>
		/// Returns one entry per hole_step in order; an empty hole_step list gives an empty result.
		/// </summary>
		public static List<HoleStepInfoAssign> DrawingHolePreviewInHoleDefinition(DefineHole defHole)
		{
			List<HoleStepInfoAssign> drawHoleStepInfo = new List<HoleStepInfoAssign>();	// リスト作成用

			int iHoleStepNumber = defHole.hole_step.Count;		// 穴ステップ数

			// プレビューエリア120ピクセルに対し、ステップ毎の直径を算出
			double dPreviewGap = 120.0; // プレビューの直径ギャップ
			// Diameters shrink linearly by step: with n steps, step i runs from gap·(n−i+1)/n down
			// to gap·(n−i)/n, so the last step ends at 0; for example n = 3 gives 120→80, 80→40,
			// 40→0.
			if( iHoleStepNumber == 1 ){ dPreviewGap = 80.0; }
			double dPreviewAreaX = 168.0;   // プレビューエリアX幅：168px
			int iStepTotal = 0;	// ステップ数の合計（計算用）
			// iStepTotal ends as 2n − 1 because the first step takes one share of the 168 px depth
			// and every later step two, so n = 3 gives 5 shares: 33.6 px for the first step and
			// 67.2 px for each later one.
			for( int i = 1; i <= iHoleStepNumber; i++ )
			{
				if( i == 1 ){ iStepTotal += 1; }
				else{ iStepTotal += 2; }
			}
			// Depth a chamfer step gave up; the next step adds it so the total stays 168 px, and
			// it is cleared once taken.
			double dStepDepthRest = 0.0;	// 穴ステップ深さ算出用(角度　増加時の対応)
			for( int iLoop = 1; iLoop <= iHoleStepNumber; iLoop++ )
			{
				HoleStepInfoAssign HsStep = new HoleStepInfoAssign();

				HsStep.Step = iLoop;	// 穴ステップ名
				HsStep.DiamTop = dPreviewGap * ( iHoleStepNumber - iLoop + 1 ) / iHoleStepNumber;
				HsStep.DiamBtm = dPreviewGap * (iHoleStepNumber - iLoop) / iHoleStepNumber;
				if( iLoop == 1 ){ HsStep.StepDepth = dPreviewAreaX * 1 / iStepTotal; }
				else{ HsStep.StepDepth = dPreviewAreaX * 2 / iStepTotal + dStepDepthRest; }	// 残り所定深さ分を加算
				dStepDepthRest = 0.0;
				if( defHole.hole_step[iLoop - 1].step_is_cone == true )     // 角度ステップ設定
				{
					if( defHole.hole_step[ iLoop - 1 ].step_shape_type == "taper" )     // ステップ型状　テーパーの場合
					{
						HsStep.Taper_Angle = 10.0;
					}
					else if( defHole.hole_step[ iLoop - 1 ].step_shape_type == "chamfer" )  // ステップ型状　面取り
					{
						// A chamfer is reshaped only when it is not the last of several steps: its
						// depth becomes half the diameter drop, which gives a 45° edge, and the
						// rest carries to the next step. With n = 3 and a chamfered first step,
						// the drop 120→80 gives depth 20, and the remaining 13.6 px make step 2
						// 80.8 px deep.
						if( iLoop != iHoleStepNumber || iHoleStepNumber == 1 )      // 最終ステップ以外（単体穴は含む）
						{
							// A lone chamfer gets a 120→60 profile instead of 80→0, which gives it
							// a depth of 30.
							if( iHoleStepNumber == 1 )
							{
								HsStep.DiamTop =  ( 120.0 / iHoleStepNumber );
								HsStep.DiamBtm = HsStep.DiamTop / 2;
							}
							double dIntervalStep = ( HsStep.DiamTop - HsStep.DiamBtm ) / 2;   // ステップ差分（直径の差分で算出）
							dStepDepthRest = HsStep.StepDepth - dIntervalStep;               // ステップ行程跨ぎの残りステップ深さ算出(チャンファ単体穴でない時)
							HsStep.StepDepth = dIntervalStep;                    // ステップ深さ置き換え
							HsStep.Taper_Angle = 45.0;
						}
					}
				}

				if( defHole.hole_step[ iLoop - 1 ].step_add_chamf == true ) // ステップ追加面取設定
				{
					// 標準面取を入れる
					HsStep.StepAddChamf = true; 
					// Added-chamfer width is 8 px for up to five steps and 5 px for more.
					if( iHoleStepNumber <= 5 )  // 面取り幅を指定(5カ所以下)
					{
						HsStep.AddChamfStdValue.CWidth = 8D;
					}
					else{
						HsStep.AddChamfStdValue.CWidth = 5D;
					}
				}
				if( defHole.hole_step[ iLoop - 1 ].step_standard_type == "TAP" )   // ステップの標準タイプ TAPの場合
				{
					HsStep.StepStandardType = "TAP";    // ステップの標準タイプ TAPの場合
					// Preview pitch scales with the top diameter, so 80 px gives a 12 px pitch,
					// which later sets how many thread teeth are drawn.
					HsStep.StepStdValue.Pitch = HsStep.DiamTop * 0.15;  // ピッチ = （直径 * 0.15）
				}
				if( iLoop == iHoleStepNumber )  // 最終ステップ
				{
					HsStep.IsHoleEnd = true;    // 最終ステップの場合に、終了値を立てる（穴に表示描画用）
					// A single chamfer-only hole gets tip angle 180, which the outline code treats
					// as having no tip point; every other last step gets 118.
					if( iHoleStepNumber == 1 && HsStep.Taper_Angle == 45 )  // 穴ステップ数が1回のチャンファーのみの場合
					{
						HsStep.Tip_Angle = 180D;    // 180で設定（測定不可能）
					}
					else
					{
						HsStep.Tip_Angle = 118D;    // TIP角度　118で設定
					}
				}
				drawHoleStepInfo.Add(HsStep);
			}
			return drawHoleStepInfo;
		}

		/// <summary>
		/// Returns one step's outline as polygon points scaled by dPreviewRate, with negative x on
		/// the left wall and positive x on the right.
		/// </summary>
		public static PointCollection SetHolePreviewPolygonPointCollection(HoleStepInfoAssign hlStep, double dPreviewRate)
		{
			PointCollection polygonPoints = new PointCollection();
			
			// ポリゴンを描くためのポイント座標算出
			double holeTop = hlStep.DiamTop / 2;		// 穴直径上部 / 2 
			// The bottom radius follows from the taper; for a 45° chamfer of depth 20 the radius
			// drops by 20, from 60 to 40, which matches the 120→80 diameters.
			double holeBtm = hlStep.DiamTop / 2 - hlStep.StepDepth * Math.Tan( hlStep.Taper_Angle * Math.PI / 180.0 );
			double topPosition = 0.0;	// 先頭位置
			double btmPosition = hlStep.StepDepth; 
			double chamXY = 0.0;
			double preDrillRadius = hlStep.StepStdValue.PreDrill_Diam / 2;
			double plugdia = 0.0;
			// For a last step that narrows to zero, the wall and drill cone are intersected: the
			// wall line leaves the top corner at 90° plus the taper angle, and the cone line rises
			// from (0, StepDepth) at −(90 − tip/2), which is −31° for a 118° tip. Their crossing
			// replaces the bottom corner; if the lines are parallel, the taper value stays.
			if( hlStep.IsHoleEnd == true && hlStep.DiamBtm < 0.00000001 ){	// 最終ステップの場合で直径の下側（先端側）が 0になっている場合は、先端形状を描画する必要がある
				PointAngleLineSegment line1 = new PointAngleLineSegment(holeTop, 0, 90 + hlStep.Taper_Angle);
				PointAngleLineSegment line2 = new PointAngleLineSegment(0, hlStep.StepDepth, -1 * (90 - (hlStep.Tip_Angle / 2)));
				if( LineIntersection.CalculateIntersection(line1, line2, out double intersectionX, out double intersectionY) ){
					holeBtm = intersectionX;	// 穴　先端　直径
					btmPosition = intersectionY;// 穴　先端　深さ
				}
			}
			
			if( hlStep.StepAddChamf == true ){
				chamXY = hlStep.AddChamfStdValue.CWidth;
			}
			// Thread tooth counts: idLoop2 is for the right wall and idLoop for the left, which
			// starts half a pitch lower. They are set only for a TAP step with a positive pitch
			// and no taper, and if the left wall has no whole tooth the right gets none either, so
			// a thread never shows on one side only.
			int idLoop2 = 0;
			int idLoop = 0;

			double stPitch = hlStep.StepStdValue.Pitch;
			double dbiPchm = holeTop + stPitch / 2;
			if( hlStep.StepStandardType == "TAP" ){
				if( stPitch > 0 && hlStep.Taper_Angle < 0.00000001 ){
					// With depth 67.2, chamfer 8 and pitch 12: idLoop2 = ⌊59.2/12⌋ = 4 and idLoop
					// = ⌊53.2/12⌋ = 4.
					idLoop2 = (int)Math.Floor((btmPosition - chamXY)/stPitch);
					idLoop = (int)Math.Floor((btmPosition - chamXY - (stPitch/2))/stPitch);
					if( idLoop == 0 ){
						idLoop2 = 0;
					}
				}
			}

			// An added chamfer gives a 45° corner: the outline starts chamXY outside the wall at
			// the top and meets the wall chamXY lower.
			if( chamXY > 0.00000001 ){
				polygonPoints.Add(new Point(-(holeTop + chamXY) * dPreviewRate, topPosition * dPreviewRate));// ステップ開始外側面取先端
			}
			polygonPoints.Add(new Point(-(holeTop) * dPreviewRate, (topPosition + chamXY) * dPreviewRate));// ステップ開始外側面取始点
			
			// Each left tooth adds a crest at x −dbiPchm and a return to the wall, one pitch
			// apart; in the example the crests lie at y 20, 32, 44 and 56.
			if( idLoop > 0 ){
				double pitchTopPoint = topPosition + chamXY + stPitch/2;
				polygonPoints.Add(new Point( -holeTop * dPreviewRate, pitchTopPoint * dPreviewRate));
				for( int i = 1; i <= idLoop; i++)
				{
					polygonPoints.Add(new Point( -dbiPchm * dPreviewRate, (pitchTopPoint + (stPitch * (i-1)) + (stPitch / 2)) * dPreviewRate ));
					polygonPoints.Add(new Point( -holeTop * dPreviewRate, (pitchTopPoint + (stPitch * i)) * dPreviewRate));
				}
			}

			polygonPoints.Add(new Point( -holeBtm * dPreviewRate, btmPosition * dPreviewRate));

			// Point (0, StepDepth) closes the drill cone between the two bottom corners; it is
			// skipped for tip angle 180.
			if( hlStep.IsHoleEnd == true && hlStep.DiamBtm < 0.00000001 ){
				if( hlStep.Tip_Angle != 180.0 ){	// 180の場合プレ穴なし
					if( plugdia > 0.00000001 ){
						polygonPoints.Add(new Point( -preDrillRadius * dPreviewRate, btmPosition * dPreviewRate));
						polygonPoints.Add(new Point( -preDrillRadius * dPreviewRate, plugdia * dPreviewRate));
					}
					polygonPoints.Add(new Point( 0.0, hlStep.StepDepth * dPreviewRate));
					if( plugdia > 0.00000001 ){
						polygonPoints.Add(new Point( preDrillRadius * dPreviewRate, plugdia * dPreviewRate));
						polygonPoints.Add(new Point( preDrillRadius * dPreviewRate, btmPosition * dPreviewRate));
					}
				}
			}

			polygonPoints.Add(new Point( holeBtm * dPreviewRate, btmPosition * dPreviewRate));// 穴先端

			// Right teeth run from the bottom upward to keep the outline in order, with crests
			// half a pitch above the left ones, at y 50, 38, 26 and 14 in the example.
			if( idLoop2 > 0 ){
				double pitchBtmPoint = (topPosition + chamXY);
				for( int i = idLoop2; i >= 1; i-- )
				{
					polygonPoints.Add(new Point( (0 + holeTop) * dPreviewRate, (pitchBtmPoint + (stPitch * i)) * dPreviewRate));
					polygonPoints.Add(new Point( (stPitch/2 + holeTop) * dPreviewRate, (pitchBtmPoint + (stPitch * (i-1)) + (stPitch/2)) * dPreviewRate));
				}	
			}
			// The outline ends on the right-hand mirror of its starting points.
			polygonPoints.Add(new Point( holeTop * dPreviewRate, (topPosition + chamXY) * dPreviewRate));// ステップ開始外側面取終点
			if( chamXY > 0.00000001 ){
				polygonPoints.Add(new Point( (chamXY + holeTop) * dPreviewRate, topPosition * dPreviewRate));// ステップ開始外側面取先端
			}
			
			return polygonPoints;
		}
	}

	/// <summary>
	/// A line given by a point (X0, Y0) and an angle in degrees; CalculateIntersection treats it as
	/// unbounded in both directions.
	/// </summary>
	public class PointAngleLineSegment
	{
		public double X0 { get; set; }
		public double Y0 { get; set; }
		public double Angle{ get; set; }

		public PointAngleLineSegment( double x0, double y0, double angle ){
			this.X0 = x0;
			this.Y0 = y0;
			this.Angle = angle;
		}
	}
	public class LineIntersection
	{
		public static bool CalculateIntersection( PointAngleLineSegment line1, PointAngleLineSegment line2, out double intersectionX, out double intersectionY){
			// 始点と角度で表した2本の直線の交点を求める
			double angleA = line1.Angle * Math.PI / 180.0;
			double angleB = line2.Angle * Math.PI / 180.0;

			double dirAX = Math.Cos( angleA );
			double dirAY = Math.Sin( angleA );
			double dirBX = Math.Cos( angleB );
			double dirBY = Math.Sin( angleB );

			// The denominator is the 2D cross product of the two directions, sin(B − A); below
			// 1e-8 the lines count as parallel and the outputs are zeroed.
			double denominator = dirAX * dirBY - dirBX * dirAY;
			if( Math.Abs( denominator ) < 0.00000001 ){
				intersectionX = 0;
				intersectionY = 0;
				return false; // 交点なし
			}
			
			// Solves P1 + t·dA = P2 + s·dB for t by crossing both sides with dB; angles turn from
			// +X toward +Y, which is clockwise on screen.
			double t = ((line2.X0 - line1.X0) * dirBY - (line2.Y0 - line1.Y0) * dirBX) / denominator;

			intersectionX = line1.X0 + t * dirAX;
			intersectionY = line1.Y0 + t * dirAY;

			return true; // 交点あり
		}
	}
}
