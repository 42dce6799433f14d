/*
 * Builds currentQuests from the user's inventory/quests/current node and completes each entry from
 * the matching Quests/{id} definition. UserQuestUpdate fills each quest's name and step
 * synchronously, adds it to the list, and sets the flag that Update turns into OnUserQuest.
 * GetCurrentQuest fills in the text, title, creator and steps later on the main thread, writing
 * into the same CurrentQuest object that is already in the list. As a result, OnUserQuest can fire
 * before those fields arrive. questSteps is one scratch list shared by every definition lookup;
 * each quest keeps its own copy of it.
 */
using Firebase.Database;
using Firebase.Extensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DatabaseUserQuest : MonoBehaviour
{
    private bool _UserQuest = false;
    public UnityEvent OnUserQuest;
    /// <summary>
    /// Rebuilt on every snapshot. Each entry is completed partly here and partly by a later
    /// GetCurrentQuest callback.
    /// </summary>
    public List<CurrentQuest> currentQuests;
    /// <summary>
    /// Scratch buffer for parsing Steps, cleared at the start of each parse.
    /// </summary>
    [HideInInspector]
    public List<CurrentQuestStep> questSteps;

    void Start()
    {
        StartListener_UserQuest();
    }

    void Update()
    {
        if (_UserQuest)
        {
            _UserQuest = false;
            OnUserQuest.Invoke();
        }
    }

    private void StartListener_UserQuest()
    {
        FirebaseDatabase.DefaultInstance.GetReference("userProfile/" + AppController.userID + "/inventory/quests/current")
            .ValueChanged += (object sender, ValueChangedEventArgs userQuest) =>
            {
                if (userQuest.DatabaseError != null)
                {
                    Debug.LogError(userQuest.DatabaseError.Message);
                    return;
                }
                UserQuestUpdate(userQuest.Snapshot);
            };
    }

    public void ReadUserQuest()
    {

        Debug.Log("ReadUserQuest");
        FirebaseDatabase.DefaultInstance.GetReference("userProfile/" + AppController.userID + "/inventory/quests/current").GetValueAsync()
            .ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    Debug.LogError(task.Exception);
                }
                else if (task.IsCompleted)
                {
                    DataSnapshot snapshot = task.Result;
                    UserQuestUpdate(snapshot);
                }
            }
            );
    }

    private void UserQuestUpdate(DataSnapshot dataSnapshot)
    {
        if (dataSnapshot.Children != null)
        {
            // Any non-null snapshot turns the Quest button on, overriding whatever
            // DatabaseUserInterface last wrote to button_Quest.
            AppController.button_Quest = true;

            currentQuests.Clear();

            foreach (DataSnapshot item in dataSnapshot.Children)
            {
                // The cast requires each child to be a map of fields such as id and step; any
                // other value type throws here.
                Dictionary<string, object> dict = (Dictionary<string, object>)item.Value;

                string _id = string.Empty;
                int _step = 0;

                CurrentQuest _quest = new CurrentQuest();

                foreach (var item2 in dict)
                {
                    if (string.Compare(item2.Key, "id") == 0)
                    {
                        _id = item2.Value.ToString();
                        // The lookup starts as soon as id is seen, before step is read. It holds a
                        // reference to _quest, which is added to the list below, so its later
                        // writes appear in currentQuests.
                        GetCurrentQuest(_id, _quest);
                    }
                    if (string.Compare(item2.Key, "step") == 0)
                    {
                        // step stays 0 when it is missing or not an integer.
                        int.TryParse(item2.Value.ToString(), out _step);
                    }
                }

                // name holds the quest id; the readable title comes from the definition lookup.
                _quest.name = _id;
                _quest.step = _step;
                currentQuests.Add(_quest);
            }
            _UserQuest = true;
        }
        else
        {
            Debug.Log("User Quest Empty");
        }
    }

    protected void GetCurrentQuest(string questId, CurrentQuest _quest)
    {
        FirebaseDatabase.DefaultInstance
        .GetReference("Quests/" + questId)
        .GetValueAsync().ContinueWithOnMainThread(task =>
        {
            if (task.IsFaulted)
            {
                Debug.LogError(task.Exception);
            }
            else if (task.IsCompleted)
            {
                DataSnapshot snapshot = task.Result;

                // Key matching is case-sensitive: Text, Title and Steps are capitalised, while
                // createdBy is not.
                foreach (DataSnapshot item in snapshot.Children)
                {
                    if (string.Compare(item.Key, "Text") == 0)
                    {
                        _quest.text = item.Value.ToString();
                    }
                    if (string.Compare(item.Key, "Title") == 0)
                    {
                        _quest.title = item.Value.ToString();
                    }
                    if (string.Compare(item.Key, "createdBy") == 0)
                    {
                        _quest.createdBy = item.Value.ToString();
                    }

                    if (string.Compare(item.Key, "Steps") == 0)
                    {
                        // Because questSteps is shared, this discards the previous quest's parsed
                        // steps; each quest keeps only the copy made below.
                        questSteps.Clear();

                        foreach (DataSnapshot item2 in item.Children)
                        {
                            // Each step entry must be a map with Name and Text; a missing key
                            // leaves that field as an empty string.
                            Dictionary<string, object> dict = (Dictionary<string, object>)item2.Value;

                            string _name = string.Empty;
                            string _text = string.Empty;

                            CurrentQuestStep _questStep = new CurrentQuestStep();

                            foreach (var item3 in dict)
                            {
                                if (string.Compare(item3.Key, "Name") == 0)
                                {
                                    _name = item3.Value.ToString();
                                }
                                if (string.Compare(item3.Key, "Text") == 0)
                                {
                                    _text = item3.Value.ToString();
                                }
                            }
                            _questStep.name = _name;
                            _questStep.text = _text;
                            questSteps.Add(_questStep);
                        }
                        // A copy is taken so the next lookup's Clear does not empty this quest's
                        // list. A definition without Steps leaves steps null.
                        _quest.steps = new List<CurrentQuestStep>(questSteps);
                    }
                }
            }
        }
        );
    }
}

/// <summary>
/// One current quest, combining the user's progress with the shared definition. It is serializable
/// so the list shows in Unity's inspector.
/// </summary>
[System.Serializable]
public class CurrentQuest
{
    /// <summary>
    /// Holds the quest id.
    /// </summary>
    public string name;
    /// <summary>
    /// Progress as stored for the user; 0 when missing or not numeric.
    /// </summary>
    public int step;
    public string text;
    public string title;
    public string createdBy;
    public List<CurrentQuestStep> steps;
}

/// <summary>
/// One entry parsed from a definition's Steps node.
/// </summary>
[System.Serializable]
public class CurrentQuestStep
{
    public string name;
    public string text;
}
