/*
 * Shows the five most recent chat lines, newest in the child named "0" with older lines shifted
 * toward "4", and blanks each line ten seconds after it arrived. A parallel array keeps each
 * line's remaining time and sender id, and Ctrl-clicking a line while the map has focus opens the
 * player tooltip for that sender if it is a ServerPlayer still in the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class RecentChatHandler : MonoBehaviour
{
    private struct TextData
    {
        internal float time;
        internal long owner;
    }
    
    private static GameObject self;
    private static readonly List<TextMeshProUGUI> children = new List<TextMeshProUGUI>(5);
    /// <summary>
    /// Slot i describes children[i]; time is the remaining milliseconds and owner -1 marks no
    /// sender.
    /// </summary>
    private readonly TextData[] data = new TextData[5];

    private void Start()
    {
        // The list is static: an earlier instance's lines are dropped before this one's are taken.
        children.Clear();
        // Capacity 5 sets the line count; the children must be named "0" to "4", or First throws.
        for (int i = 0; i < children.Capacity; i++)
        {
            children.Add(GetComponentsInChildren<TextMeshProUGUI>().First(x => x.gameObject.name == (i).ToString()));
            data[i] = new TextData {time = 0, owner = -1};
        }
        self = gameObject;
    }

    private void Update()
    {
        for (int i = 0; i < children.Count; i++)
        {
            // deltaTime is in seconds, so times count down in milliseconds and 10000 lasts ten
            // seconds.
            data[i].time -= Time.deltaTime * 1000;
            if (data[i].time <= 0)
                children[i].text = string.Empty;
        }

        if (!(InputHandler.Focus == typeof (Map)
            && Input.GetKey(KeyCode.LeftControl)
            && Input.GetMouseButtonDown(0)))
            return;
        
        // Keeps only raycast hits on the five line objects; IndexOf maps each hit back to its data
        // slot.
        foreach (RaycastResult raycastResult in GameManager.GetInstance.Map.CurrentRaycast.Where(x => children.ConvertAll(y => y.gameObject).Contains(x.gameObject)))
        {
            TextMeshProUGUI textObject = raycastResult.gameObject.GetComponent<TextMeshProUGUI>();
            long owner = data[children.IndexOf(textObject)].owner;
            // Skips lines whose sender is not among the map's entities or is not a ServerPlayer,
            // such as the initial owner -1.
            if (!GameManager.GetInstance.Map.Entities.TryGetValue(owner, out SimpleEntity entity) || !(entity is ServerPlayer player))
                continue;
            PlayerTooltip.GetInstance.SetPivot(Vector2.zero);
            PlayerTooltip.GetInstance.Enable(player);
        }
    }

    internal static void Clear()
    {
        // Only the text is blanked; times and sender ids are kept.
        for (int i = 0; i < children.Count; i++)
            children[i].text = string.Empty;

    }

    internal static void SetActive(bool value) => self.SetActive(value);

    internal void OnNewChat(Networking.Text packet)
    {
        // Shifted first so slot 0 is free for the new line; the oldest line is dropped.
        MoveUp();
        StringBuilder builder = new StringBuilder();
        if (!Utils.IsNullOrWhiteSpace(packet.Name))
        {
            // Colors are written as uppercase hex padded to six digits, so the values must already
            // be in the hex form the color tag expects.
            builder.Append($"<color=#{packet.NameColor:X6}>");
            builder.Append(packet.Name);
            builder.Append("</color>");
            builder.Append(": ");
        }
        builder.Append($"<color=#{packet.TextColor:X6}>");
        builder.Append(packet.Message);
        builder.Append("</color>");
        builder.Append("\n");

        children[0].text = builder.ToString();
        // A full ten-second lifetime in milliseconds, plus the sender id used by the Ctrl-click
        // lookup.
        data[0].time = 10000;
        data[0].owner = packet.ObjectId;
    }

    private void MoveUp()
    {
        // Walks from the top down so each slot is copied before it is overwritten; the struct copy
        // carries the remaining time, so shifted lines keep their countdown.
        for (int i = children.Count - 1; i > 0; i--)
        {
            children[i].text = children[i - 1].text;
            data[i] = data[i - 1];
        }
    }
}
