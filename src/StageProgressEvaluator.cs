/*
 * Computes a progress value for the playing stage by comparing GameLogic's PlayingStageData with
 * GlobalVars.CurStageData. GetValue combines goal progress from GetTargetProgress with the
 * remaining move or time share from GetLimitRemain. It caches the result for 0.2 s of game time
 * and falls back to 1 when no GameLogic exists. GetLimitRemain can count unused special blocks as
 * extra moves or seconds, and both methods are virtual for subclasses.
 */
using UnityEngine;

public class StageProgressEvaluator
{
	/// <summary>
	/// Cached result. mLastTime is the Time.time until which it is reused; starting at 0 forces the
	/// first call to compute.
	/// </summary>
	private float mLastValue = 1f;
	private float mLastTime = 0;

	public StageProgressEvaluator(){}

	public float GetValue()
	{
		if (mLastTime > Time.time)
		{
			return mLastValue;
		}
		if (GameLogic.Singleton == null)
		{
			mLastValue = 1f;
		}
		else
		{
			
			float realProcess = GetLimitRemain(false);
			// Clamps to 0.01. For example, target 0.4 with remain 0.25 gives 0.4 - 0.25 + 1 =
			// 1.15, and exhausted limits give target + 0.99.
			if(realProcess<=0){
				realProcess = 0.01f;
			}
			mLastValue = GetTargetProgress()-realProcess+1f;
		}
		
		mLastTime = Time.time + 0.2f;
		
		return mLastValue;
	}

	public float GetResourceProcess(){
		// Uses the unweighted share, so 5 of 20 steps left gives 0.75.
		return 1f-GetLimitRemain(true);
	}
	
	public virtual float GetTargetProgress()
	{
		if (GameLogic.Singleton == null)
		{
			return 1f;
		}

		StageData sd = GameLogic.Singleton.PlayingStageData;
		StageData cd = GlobalVars.CurStageData;
		// Each nut counts as 9 height units. For allcount 4, surcount 3 and ar {2}: foot = 3, so
		// (4-3-1)*9+3 = 3 over 36, about 0.083.
		if(cd.Target == GameTarget.BringFruitDown){
			int allcount = cd.Nut1Count + cd.Nut2Count;
			int surcount = sd.Nut1Count + sd.Nut2Count;
			
			int hei = 9;
			int[] ar = GameLogic.Singleton.GetNutsHeight();
			
			int foot =0;
			for(int i =0;i<ar.Length;i++){
				foot+=ar[i];
			}
			foot+=ar.Length;
			
			float result = (float)((allcount-surcount-ar.Length)*hei +foot)/(float)(allcount*hei);
			
			return result;
		}
		
		
		
		if (GlobalVars.CurStageData.Target == GameTarget.ClearJelly)
		{
			// Stone layers weigh 0.5, cages 1.5, and jelly and chocolate 1; the result is the
			// ratio of sd to cd.
			float allWeight = sd.JellyWeight + sd.JellyStoneLayerWeight*0.5f +
								sd.JellyCageWeight*1.5f + sd.JellyChocolateWeight;
			float curWeight = cd.JellyWeight + cd.JellyStoneLayerWeight*0.5f +
								cd.JellyCageWeight*1.5f + cd.JellyChocolateWeight;
			float result = allWeight/curWeight;
			return result;
		}

		if (cd.Target == GameTarget.Collect)
		{
			float result = 0f;
			int c = 0;
			// Averages per-item fractions capped at 1 over items with a positive target, then
			// inverts. Targets {10,0,4} with counts {5,-,4} give 0.5 and 1, averaging 0.75, so the
			// result is 0.25.
			for (int i = 0; i < GlobalVars.CurStageData.CollectCount.Length; ++i)
			{
				if (GlobalVars.CurStageData.CollectCount[i] > 0)
				{
					float per = (float)sd.CollectCount[i]/GlobalVars.CurStageData.CollectCount[i];
					if (per > 1)
					{
						per = 1;
					}
					result += per;
					c++;
				}
			}
			result = 1f - result/c;
			return result;
		}

		if (cd.Target == GameTarget.GetScore)
		{
			// Share of the first star score still missing. Target 1000 with score 250 gives 0.75;
			// the value goes negative once exceeded.
			int first = cd.StarScore[0];
			int nowsc = GameLogic.Singleton.GetCurrentScore();
			return (float)(first-nowsc)/(float)first;
		}

		if (cd.Target == GameTarget.ClearChoco)
		{
			float fcou = cd.ChocolateWeight;
			float sel = sd.ChocolateWeight;
			// Ratio of sd to cd chocolate weight, capped at 1.
			float result =  sel/fcou;
			if (result > 1f)
			{
				result = 1f;
			}
			return result;
		}
		// Other targets count as 1.
		return 1f;
	}

	protected virtual float GetLimitRemain(bool is_real)
	{
		if (GameLogic.Singleton == null)
		{
			return 1f;
		}

		StageData sd = GameLogic.Singleton.PlayingStageData;
		StageData cd = GlobalVars.CurStageData;
		float limit;
		
		// Stripe blocks in all three directions, bombs and color eaters, counted on the board and
		// in cd.
		int nsfhz = GameLogic.Singleton.GetSpecialBlockCount(TSpecialBlock.ESpecial_StripeDir0)+ 
			GameLogic.Singleton.GetSpecialBlockCount(TSpecialBlock.ESpecial_StripeDir1)+
			GameLogic.Singleton.GetSpecialBlockCount(TSpecialBlock.ESpecial_StripeDir2);
	
		int nsboom = GameLogic.Singleton.GetSpecialBlockCount(TSpecialBlock.ESpecial_Bomb);

		int nsonec =  GameLogic.Singleton.GetSpecialBlockCount(TSpecialBlock.ESpecial_EatAColor);
		
		int csfhz = cd.GetSpecialBlockCount(TSpecialBlock.ESpecial_StripeDir0)+ 
			cd.GetSpecialBlockCount(TSpecialBlock.ESpecial_StripeDir1)+
			cd.GetSpecialBlockCount(TSpecialBlock.ESpecial_StripeDir2);
	
		int csboom = cd.GetSpecialBlockCount(TSpecialBlock.ESpecial_Bomb);
		
		int csonec =  cd.GetSpecialBlockCount(TSpecialBlock.ESpecial_EatAColor);
		
		
		// A positive StepLimit means a move-limited stage; otherwise the time limit is used.
		if (cd.StepLimit > 0)
		{
			if (is_real)
			{
				limit = (float)sd.StepLimit/cd.StepLimit;
			}
			else
			{
				// Stripes are worth 1.33 steps, bombs 2 and color eaters 4. For example, 10 steps
				// and 1 bomb against 20 steps with none gives (10+2)/20 = 0.6.
				limit = (sd.StepLimit+
					nsfhz*1.33f+
					nsboom*2f+
					nsonec*4)/
					(cd.StepLimit+
					csfhz*1.33f+
					csboom*2f+
					csonec*4);
				
				
				
			}
		}
		else
		{
			if(is_real){
				// Each Plus6 block adds 6 s. The weighted form also adds 4 s per stripe, 6 s per
				// bomb and 12 s per color eater.
				limit = (GameLogic.Singleton.GetTimeRemain()+GameLogic.Singleton.GetSpecialBlockCount(TSpecialBlock.ESpecial_NormalPlus6)*6f)/cd.TimeLimit;
			}else{
				limit = (GameLogic.Singleton.GetTimeRemain()+GameLogic.Singleton.GetSpecialBlockCount(TSpecialBlock.ESpecial_NormalPlus6)*6f+
					nsfhz*4f+nsboom*6f+nsonec*12f)/(
					cd.TimeLimit+cd.GetSpecialBlockCount(TSpecialBlock.ESpecial_NormalPlus6)*6f+
						csfhz*4f+csboom*6f+csonec*12f);
			}
		}
		return limit;
	}
}
