/*
 * Tracks one level quest from its definition to a state of failed (-1), open (0) or success (1).
 * The handler feeds it game events through receiveEvent, which checks the step limit before
 * counting toward the target. The handler also calls update each frame to test the time limit and
 * the score. getListenedEvent tells the handler which events to route here. Once the state leaves
 * 0, receiveEvent and update return at once, and stop can only close an open quest, so a decided
 * outcome is kept.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameQuestCheck {

    public LevelQuest m_data;
    public int m_state;//-1:failed,0:end until the other target end,1:success
    /// <summary>
    /// Copy of the step or time limit, compared with the current step count by checkLimit.
    /// </summary>
    private int m_conditionValue;
    /// <summary>
    /// Remaining count for eat and produce targets, counted down from the quest's target; with a
    /// target of 10, seven matching events leave 3.
    /// </summary>
    private int m_targetValue;
    private int m_lastStep = 0;
    /// <summary>
    /// Set by the handler from saved progress so that save pays the reward only the first time.
    /// </summary>
    public bool m_hasFinishBefore;

    public GameQuestCheck(LevelQuest data)
    {
        m_data = data;
        m_conditionValue = m_data.m_conditionValue;
        m_targetValue = m_data.m_targetValue;
        m_hasFinishBefore = false;
    }

    /// <summary>
    /// Builds the progress label: the localized fail text for a failed quest, otherwise an optional
    /// remaining-limit line for open quests followed by the target progress.
    /// </summary>
    public string getProgressText()
    {
        if (m_state == -1)
        {
            return Localization.Get("Result_Fail");
        }
        string conditionText = string.Empty;
        if (m_state == 0)
        {
            switch (m_data.m_condition)
            {
                case ConditionType.withInStep:
                    conditionText = Localization.Get("Rest_Step");
                    // Remaining steps are the limit minus the steps taken: a limit of 20 after 5
                    // steps shows 15.
                    conditionText = string.Format(conditionText, m_data.m_conditionValue - GameLogic.Singleton.m_currentStep) + "\n";
                    break;
                case ConditionType.withInTime:
                    conditionText = Localization.Get("Rest_Time");
                    // The int cast drops the fraction: a 30-second limit after 12.7 seconds shows
                    // 17.
                    conditionText = string.Format(conditionText, (int)(m_data.m_conditionValue-GameLogic.Singleton.GetStagePlayTime())) + "\n";
                    break;
                default:
                    break;
            }
        }
        string targetText = string.Empty;
        switch (m_data.m_target)
        {
            case LevelQuestTargetType.eat:
            case LevelQuestTargetType.produce:
            case LevelQuestTargetType.produceByMove:
                // Shows the amount done out of the target: a target of 10 with 7 left reads 3/10.
                targetText = (m_data.m_targetValue - m_targetValue) + "/" + m_data.m_targetValue;
                break;
            case LevelQuestTargetType.score:
                // The score is capped at the target, so the label stops growing once the target is
                // reached.
                int score = Mathf.Min(GameLogic.Singleton.GetCurrentScore(), m_data.m_targetValue);
                targetText = score.ToString();
                break;
            default:
                // Other targets are pass or fail, shown as 1/1 after success and 0/1 otherwise.
                targetText = (m_state == 1 ? "1" : "0") + "/1";
                break;
        }
        return conditionText + targetText;
    }

    /// <summary>
    /// Closes an open quest as failed; a quest that is already decided keeps its state.
    /// </summary>
    public void stop()
    {
        if (m_state == 0)
        {
            m_state = -1;
        }
    }

    /// <summary>
    /// Polled each frame; time limits are checked only here, since a time condition subscribes to
    /// no event.
    /// </summary>
    public void update()
    {
        if (m_state != 0)
        {
            return;
        }
        float t;
        switch (m_data.m_condition)
        {
            case ConditionType.withInTime:
                t = GameLogic.Singleton.GetStagePlayTime();
                // When time runs out, a win target succeeds only if the level is finished or
                // m_gameFinishBlock is set, notEat and notUse targets succeed for having held out,
                // and every other target fails.
                if (t > m_data.m_conditionValue)
                {
                    if(m_data.m_target==LevelQuestTargetType.win)
                    {
                        if(GameLogic.Singleton.IsLevelFinish(true)||GameLogic.Singleton.m_gameFinishBlock)
                        {
                            m_state=1;
                        }
                        else
                        {
                            m_state = -1;
                        }
                    }
                    else if(m_data.m_target==LevelQuestTargetType.notEat||m_data.m_target==LevelQuestTargetType.notUse)
                    {
                        m_state = 1;
                    }
                    else
                    {
                        m_state = -1;
                    }
                }
                break;
            default:
                break;
        }
        // This runs after the time check in the same call, so a score reached by then still sets
        // success even if the time check has just set -1.
        switch (m_data.m_target)
        {
            case LevelQuestTargetType.score:
                if (GameLogic.Singleton.GetCurrentScore() >= m_data.m_targetValue)
                {
                    m_state = 1;
                }

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Matches a block type against the quest's type, where some quest values stand for groups:
    /// allTypes covers normal and normalPlus6, eatLine covers the three line directions, and
    /// allSpecial covers those plus bomb and eatAColor.
    /// </summary>
    private bool isTypeMath(BlockType t)
    {
        if (m_data.m_blockType == BlockType.allTypes)
        {
            return t == BlockType.normal || t == BlockType.normalPlus6;
        }
        else if (m_data.m_blockType == BlockType.eatLine)
        {
            return t == BlockType.eatLineDir0 || t == BlockType.eatLineDir1 || t == BlockType.eatLineDir2;
        }
        else if (m_data.m_blockType == BlockType.allSpecial)
        {
			return t == BlockType.eatLineDir0 || t == BlockType.eatLineDir1 || t == BlockType.eatLineDir2
				|| t == BlockType.bomb || t == BlockType.eatAColor;
        }
        else
        {
            return t == m_data.m_blockType;
        }
    }

    private bool isColorMath(CapsColor c)
    {
        // Random as the quest color accepts every color.
        if (m_data.m_blockColor == CapsColor.Random)
        {
            return true;
        }
        else
        {
            return c == m_data.m_blockColor;
        }
    }

    /// <summary>
    /// Applies the step limit on finishMove once the step count reaches the limit, using the same
    /// outcome rules as the time limit in update.
    /// </summary>
    private void checkLimit(GameEventType type)
    {
        switch (m_data.m_condition)
        {
            case ConditionType.withInStep:
                if (type == GameEventType.finishMove && m_conditionValue <= GameLogic.Singleton.m_currentStep)
                {
                    if (m_data.m_target == LevelQuestTargetType.win)
                    {
                        if (GameLogic.Singleton.IsLevelFinish(true) || GameLogic.Singleton.m_gameFinishBlock)
                        {
                            m_state = 1;
                        }
                        else
                        {
                            m_state = -1;
                        }
                    }
                    else if (m_data.m_target == LevelQuestTargetType.notEat || m_data.m_target == LevelQuestTargetType.notUse)
                    {
                        m_state = 1;
                    }
                    else
                    {
                        m_state = -1;
                    }
                }

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Counts an event toward the target. datas holds the block type and color as boxed ints at 0
    /// and 1, and for notUse and produceByMove it also holds a bool at 2.
    /// </summary>
    private void checkValue(GameEventType type, object[] datas)
    {
        switch (m_data.m_target)
        {
            case LevelQuestTargetType.eat:
                if (type == GameEventType.eat)
                {
                    BlockType bt = (BlockType)((int)datas[0]);
                    CapsColor c = (CapsColor)((int)datas[1]);
                    if (isTypeMath(bt) && isColorMath(c))
                    {
                        // Each matching eat counts down; a target of 3 succeeds on the third
                        // match.
                        m_targetValue--;
                        if (m_targetValue <= 0)
                        {
                            m_state = 1;
                        }
                    }

                }
                break;
            case LevelQuestTargetType.notEat:
                if (type == GameEventType.eat)
                {
                    BlockType bt = (BlockType)((int)datas[0]);
                    CapsColor c = (CapsColor)((int)datas[1]);
                    if (isTypeMath(bt) && isColorMath(c))
                    {
                        // A single matching eat fails the quest.
                        m_state = -1;
                    }
                }
                else if (type == GameEventType.finishMove && m_conditionValue <= GameLogic.Singleton.m_currentStep)
                {
                    m_state = 1;
                }
                break;
            case LevelQuestTargetType.notUse:
                if (type == GameEventType.eat)
                {
                    BlockType bt = (BlockType)((int)datas[0]);
                    CapsColor c = (CapsColor)((int)datas[1]);
					bool isSuger = (bool)datas[2];
                    // Only matching eats with datas[2] true fail the quest.
                    if (isTypeMath(bt) && isColorMath(c) && isSuger)
                    {
                        m_state = -1;
                    }
                }
                else if (type == GameEventType.finishMove && m_conditionValue <= GameLogic.Singleton.m_currentStep)
                {
                    m_state = 1;
                }
                break;
            case LevelQuestTargetType.produce:
                if (type == GameEventType.produce)
                {
                    BlockType bt = (BlockType)((int)datas[0]);
                    CapsColor c = (CapsColor)((int)datas[1]);
                    if (isTypeMath(bt) && isColorMath(c))
                    {
                        m_targetValue--;
                        if (m_targetValue <= 0)
                        {
                            m_state = 1;
                        }
                    }

                }
                break;
            case LevelQuestTargetType.produceByMove:
                if (type == GameEventType.produce)
                {
                    BlockType bt = (BlockType)((int)datas[0]);
                    CapsColor c = (CapsColor)((int)datas[1]);
					bool bl = (bool)datas[2];
					// Only matching produces with datas[2] true count.
					if (isTypeMath(bt) && isColorMath(c) && bl)
                    {
                        m_targetValue--;
                        if (m_targetValue <= 0)
                        {
                            m_state = 1;
                        }
                    }

                }
                break;
            case LevelQuestTargetType.score:
                if (type == GameEventType.finishMove)
                {
                    // The score is compared with m_targetValue, which score quests never count
                    // down, so it equals the quest target.
                    if (GameLogic.Singleton.GetCurrentScore() >= m_targetValue)
                    {
                        m_state = 1;
                    }
                }
                break;
            case LevelQuestTargetType.win:
                if (type == GameEventType.win)
                {
                    m_state = 1;
                }
                break;
            default:
                break;

        }
    }

    /// <summary>
    /// Entry point for routed events. The limit is checked first, so the move that uses the last
    /// step settles the quest before its value is counted.
    /// </summary>
    public void receiveEvent(GameEventType type, params object[] datas)
    {
        if (m_state != 0)
        {
            return;
        }
        checkLimit(type);
        if (m_state != 0)
        {
            return;
        }
        checkValue(type, datas);
    }


    /// <summary>
    /// Builds the set of events this quest needs: finishMove for a step limit, plus eat, produce,
    /// finishMove or win depending on the target. notEat and notUse add only eat, so their success
    /// comes from the step limit in checkLimit or the time limit in update.
    /// </summary>
    public HashSet<GameEventType> getListenedEvent()
    {
        HashSet<GameEventType> HashSet = new HashSet<GameEventType>();
        switch (m_data.m_condition)
        {
            case ConditionType.withInStep:
                HashSet.Add(GameEventType.finishMove);
                break;
            case ConditionType.withInTime:
                break;
            default:
                break;
        }

        switch (m_data.m_target)
        {
            case LevelQuestTargetType.eat:
                HashSet.Add(GameEventType.eat);
                break;
            case LevelQuestTargetType.notUse:
            case LevelQuestTargetType.notEat:
                HashSet.Add(GameEventType.eat);
                break;
            case LevelQuestTargetType.produce:
            case LevelQuestTargetType.produceByMove:
                HashSet.Add(GameEventType.produce);
                break;
            case LevelQuestTargetType.score:
                HashSet.Add(GameEventType.finishMove);
                HashSet.Add(GameEventType.win);
                break;
            case LevelQuestTargetType.win:
                HashSet.Add(GameEventType.win);
                break;
            default:
                break;

        }
        return HashSet;
    }
}
