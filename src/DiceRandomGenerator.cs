/*
 * Rolls six-sided dice for a battle and produces a CLAP flag for each index. generateDiceNumber
 * draws each die from 1 to 6. When the given potential level reaches potentialLevel_S, it either
 * forces the second die to match the first or rerolls it until it differs; no other die is
 * adjusted. generateCLAPflag asks BattleControl for every flag, but if SetDebugCLAPValue has
 * stored a number other than -1, those results are replaced by rolls against that percentage.
 */
using UnityEngine;

/// <summary>
/// サイコロジェネレーター
/// </summary>
public class DiceRandomGenerator {

	/// <summary>
	/// Source of the normal CLAP decisions, set once in the constructor and used by
	/// generateCLAPflag.
	/// </summary>
	BattleControl battleControl = null;

	/// <summary>
	/// 激レア覚醒判定：
	/// 激レア条件判定対象潜在覚醒Lv
	/// 都度判定すべき処理のため、ハードコーディング対応して可視性と管理性を下げるより判定Expressionをここで宣言して、可視性を高くする
	/// </summary>
	readonly int potentialLevel_S = 6;

	/// <summary>
	/// 激レア覚醒発生率パーセント
	/// </summary>
	readonly int potentialLevel_S_Parcent = 20;

	/// <summary>
	/// ぞろ目制御の種別
	/// </summary>
	enum potentialLevelDrataniaCheckType
	{
		nomal,				//通常
		forceBara,			//激レア対象覚醒数で強制的にぞろ目回避
		levelS_ForceDratania,	//激レア対象覚醒で強制的にぞろ目
		debugUserCLAP		//ユーザ指定CLAPパーセントを使用する
	}

	/// <summary>
	/// デバッグユーザCLAP値
	/// </summary>
	int debugUserCLAPPercent = -1;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public DiceRandomGenerator(BattleControl argsBattleControl)
	{
		this.battleControl = argsBattleControl;
	}

	/// <summary>
	/// サイコロの目をランダムで生成
	/// </summary>
	/// <param name="diceLength">サイコロの数</param>
	/// <param name="potentialLevelId">潜在覚醒開放レベルがランダムに影響</param>
	public int[] generateDiceNumber(int diceLength, int potentialLevelId)
	{
		int[] diceNumber = new int[diceLength];

		//ぞろ目の発生状態判定デフォルトは通常
		potentialLevelDrataniaCheckType potentialLevelDrataniaCheck = potentialLevelDrataniaCheckType.nomal;

		//潜在覚醒判定
		if(potentialLevelId >= this.potentialLevel_S)
		{
			// Range(1, 100) on ints returns 1 to 99, so draws of 1 to 20 force a matching pair and
			// every other draw forces different faces.
			if(UnityEngine.Random.Range(1, 100) <= this.potentialLevel_S_Parcent)
			{
				//強制ぞろ目
				potentialLevelDrataniaCheck = potentialLevelDrataniaCheckType.levelS_ForceDratania;
			}
			else
			{
				//強制ばら(上記で除外しなかった場合)
				potentialLevelDrataniaCheck = potentialLevelDrataniaCheckType.forceBara;
			}
		}

		UnityEngine.Debug.Log("<color=blue>potentialLevel DrataniaCheck : "+potentialLevelDrataniaCheck+"</color>");

		//サイコロの数[0 〜 Length - 1]
		for (int i = 0; i < diceNumber.Length; ++i)
		{
			//サイコロの目をランダムで決める [1 〜 6]
			diceNumber[i] = UnityEngine.Random.Range(1, 7);

			//2面体目に処理
			if (i == 1)
			{
				// 潜在覚醒判定でぞろ目制御
				switch(potentialLevelDrataniaCheck)
				{
					// Copies die 0's face onto die 1; with fewer than two dice this switch is
					// never reached, so no pair control happens.
					case potentialLevelDrataniaCheckType.levelS_ForceDratania:
						diceNumber[i] = diceNumber[0];
						break;
					case potentialLevelDrataniaCheckType.forceBara:
						//目が被らなくなるまで再抽選
						while (diceNumber[i] == diceNumber[0])
						{
							// Keeps drawing until the face differs from die 0.
							diceNumber[i] = UnityEngine.Random.Range(1, 7);
						}
						break;
					case potentialLevelDrataniaCheckType.nomal:
					default:
						break;
				}
			}
        }

		return diceNumber;
	}

	/// <summary>
	/// CLAPフラグ生成
	/// </summary>
	public bool[] generateCLAPflag(int argsThrowChara, int indexLength)
	{
		bool[] clapFlagList = new bool[indexLength];

		// GetCLAPflagCalcは判定によって乱数を操作するので毎回計算
		for (int i = 0; i < indexLength; ++i)
		{
			// Called for every index even when the debug override below replaces the result, so
			// BattleControl's own random draws still happen.
			clapFlagList[i] = this.battleControl.GetCLAPflagCalc(argsThrowChara);
		}

		//ユーザ指定が有効な場合は通常判定を無視する
		if(this.debugUserCLAPPercent != -1)
		{
			for (int i = 0; i < indexLength; ++i)
			{
				clapFlagList[i] = this.GetDebugCLAPCalc();
			}
		}

		return clapFlagList;
	}

	/// <summary>
	/// デバッグ用のCLAP値
	/// </summary>
	public void SetDebugCLAPValue(string argsVal)
	{
		// Any text that isn't an integer turns the override off, and so does "-1".
		if(!int.TryParse(argsVal, out this.debugUserCLAPPercent))
		{
			this.debugUserCLAPPercent = -1;
		}
	}

	/// <summary>
	/// デバッグUserCLAP計算：ユーザ値によって判定される
	/// </summary>
	private bool GetDebugCLAPCalc()
	{
		// Draws 1 to 99: a value of 50 makes draws 1 to 50 true, 99 or more is always true, and 0
		// or less is always false.
		if(UnityEngine.Random.Range(1, 100) <= this.debugUserCLAPPercent)
		{
    		return true;
		}

		return false;
	}
}
