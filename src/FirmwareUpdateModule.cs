/*
 * Queues robot modules that report needing an update and walks the user through updating them one
 * at a time. A NeedsUpdate event appends to the queue and shows the prompt canvas while hiding the
 * other overlay canvases. StartUpdate stops a running workspace and sends the update for the queue
 * head. Done for the head removes it and moves on to the next module, and an empty queue shows a
 * success message for 2.5 seconds. Configuration changes drop modules whose index bit is no longer
 * set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FirmwareUpdateModule : MonoBehaviour
{
    /// <summary>
    /// Values are matched by position against the raw status byte, so NeedsUpdate is 0 and Failed
    /// is 5.
    /// </summary>
    enum Status : byte
    {
        NeedsUpdate,
        Updating,
        Done,
        CheckingFirmware,
        AlreadyUpToDate,
        Failed,
    }

    struct Module
    {
        public byte address;
        public byte index;
        public byte type;
    }

    /// <summary>
    /// Only the first entry is updated at any time, and Done or Failed events for other modules
    /// leave the queue unchanged.
    /// </summary>
    LinkedList<Module> modules = new LinkedList<Module>();
    
    public Canvas canvas;
    
    public Text message;
    public Text message2;
    public Button button;
    public GameObject[] icons;

    Canvas[] hide;
    WorkspaceCode workspace;

    void Start()
    {
        // Collected once at start, so overlay canvases created later are not hidden by Show.
        hide = FindObjectsOfType<Canvas>().Where(x => x.renderMode == RenderMode.ScreenSpaceOverlay).ToArray();

        workspace = FindObjectOfType<WorkspaceCode>();

        RoboInterface.ModuleUpdateEvent += ModuleUpdateEvent;
        RoboInterface.RoboConfigurationEvent += RoboConfigurationEvent;
    }

    void OnDestroy()
    {
        RoboInterface.ModuleUpdateEvent -= ModuleUpdateEvent;
        RoboInterface.RoboConfigurationEvent -= RoboConfigurationEvent;
    }

    void ShowIcon(int index)
    {
        for (int i = 0; i < icons.Length; i++)
        {
            icons[i].SetActive(i == index);
        }
    }
    
    void ModuleUpdateEvent(byte address, byte index, byte status, byte type)
    {
        switch ((Status)status)
        {
            case Status.NeedsUpdate:
                // Duplicates are not checked, so a module reported twice is queued twice.
                modules.AddLast(new Module() { address = address, index = index, type = type });
                CheckModules();
                break;
            case Status.Done:
                if (modules.First != null)
                {
                    Module m = modules.First.Value;
                    // Matched on address and type only; the index is not compared.
                    if (m.address == address && m.type == type)
                    {
                        modules.Remove(modules.First);
                        StartUpdate();
                    }
                }
                break;
            case Status.Failed:
                // A failed head stays in the queue, and the button offers its update again.
                if (modules.First != null && modules.First.Value.address == address && modules.First.Value.type == type)
                {
                    CheckModules();
                }
                break;
            default:
                break;
        }
    }

    void RoboConfigurationEvent(byte[] config)
    {
        // Next is read before Remove, because a removed node no longer links to the rest of the
        // list.
        for (var n = modules.First; n != null; )
        {
            var next = n.Next;

            // Example: with configInt 0b0101, modules at index 0 and 2 stay, and a module at index
            // 1 is dropped.
            if (((ulong)RoboInterface.configInt & (1UL << n.Value.index)) == (0UL))
            {
                modules.Remove(n);
            }

            n = next;
        }

        if (modules.First == null)
        {
            Show(false);
        }
    }
    
    void CheckModules()
    {
        if (modules.First != null)
        {
            message.text = "Some of the connected modules need an update!";
            message2.gameObject.SetActive(false);
            button.gameObject.SetActive(true);
            ShowIcon(0);
            Show(true);
        }
        else
        {
            Show(false);
        }
    }

    public void StartUpdate()
    {
        if (modules.First != null)
        {
            // A running workspace is toggled off before the update is sent.
            if (workspace != null && workspace.Running)
            {
                workspace.ToggleRun();
            }

            Module m = modules.First.Value;
            RoboInterface.ModuleUpdate(m.address, m.type);
            message.text = "Updating...";
            message2.gameObject.SetActive(true);
            button.gameObject.SetActive(false);
            ShowIcon(1);
        }
        else
        {
            // With nothing queued, the button still ends the flow through the success message.
            StartCoroutine(Success());
        }
    }

    IEnumerator Success()
    {
        message.text = "You are all set!";
        message2.gameObject.SetActive(false);
        ShowIcon(2);
        yield return new WaitForSeconds(2.5f);
        Show(false);
    }

    void Show(bool show)
    {
        canvas.gameObject.SetActive(show);
        if (hide != null)
        {
            foreach (var canvas in hide)
            {
                if (canvas)
                {
                    // The loop variable shadows the canvas field. Overlays are hidden while the
                    // prompt is shown, but stay visible if this object is itself inactive.
                    canvas.gameObject.SetActive(!show || !gameObject.activeSelf);
                }
            }
        }
    }
}
