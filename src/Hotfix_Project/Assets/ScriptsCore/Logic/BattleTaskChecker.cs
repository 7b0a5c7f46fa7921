/*
 * Tracks challenge tasks as int lists, with the type at index 0 and a parameter at index 2. A
 * check moves each matching uncompleted task to the completed list. Only type 18 is handled: id is
 * ignored and num is used as the effect id.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleTaskChecker
{

    public List<List<int>> uncompleted_challenge_task_list = new List<List<int>>();
    public List<List<int>> completed_challenge_task_list = new List<List<int>>();
    public List<List<int>> king_task_list = new List<List<int>>();

    public void CheckChallengeTaskCompleted(int type, int id, int num)
    {
        if (type == 18) {
            CheckChallengeTaskType18(num);
        }
    }

    private void CheckChallengeTaskType18(int effect_id)
    {
        // The loop runs backwards, so RemoveAt does not skip the next task. Each task needs at
        // least three entries.
        for (int i = uncompleted_challenge_task_list.Count - 1; i >= 0; i--) {
            List<int> unfinish_task = uncompleted_challenge_task_list[i];
            int type = unfinish_task[0];
            int param_id = unfinish_task[2];

            if (type == 18 && param_id == effect_id) {
                completed_challenge_task_list.Add(unfinish_task);
                uncompleted_challenge_task_list.RemoveAt(i);
            }
        }
    }
}
