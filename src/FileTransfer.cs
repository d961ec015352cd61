/*
 * Queues files for the robot and sends them one chunk at a time. Each chunk returns a counter from
 * RoboInterface, and the next chunk goes only when DataTransmittedEvent reports that counter or a
 * higher one. A file is dequeued and announced through TransferFinishedEvent once its last chunk
 * is confirmed. The static constructor runs on first use and hooks these events; a disconnect
 * announces every queued file and resets the queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FileTransfer {

    public delegate void TransferFinishedEventHandler(string name);

    public static event TransferFinishedEventHandler TransferFinishedEvent;

    private class File {
        public string name;

        public byte[] data;
    }

    /// <summary>
    /// Offset of the next unsent byte in the file at the head of the queue.
    /// </summary>
    private static int pointer = 0;

    private static Queue<File> order = new Queue<File>();

    /// <summary>
    /// Counter of the chunk awaiting confirmation, or -1 when none is in flight.
    /// </summary>
    private static int target = -1;

    private const int MaxChunk = 255;

    static FileTransfer() {
        RoboPlugin.ConnectionStateChangedEvent += state => {
            if (state != RoboPlugin.StateDisconnected) return;

            // Clear the entire order.
            foreach (var file in order) {
                if (TransferFinishedEvent != null) TransferFinishedEvent(file.name);
            }

            order.Clear();
            pointer = 0;
            target = -1;
        };

        RoboPlugin.DataTransmittedEvent += counter => {
            // This correctly matches our target..
            if (target != -1 && target <= counter) {
                var file = order.Peek();
                // The file is finished only once its confirmed chunk left pointer at its length;
                // otherwise the next chunk of the same file follows.
                if (pointer >= file.data.Length) {
                    // Remove it from the queue.
                    order.Dequeue();
                    // Sarting pointer from 0.
                    pointer = 0;
                    if (TransferFinishedEvent != null) TransferFinishedEvent(file.name);
                }

                target = -1;

                SendNext();
            }
        };
    }

    static void SendNext() {
        // Only one chunk is in flight at a time.
        if (target != -1) return;

        if (order.Count == 0) return;

        var file = order.Peek();

        // Send the remaining.
        var remains = file.data.Length - pointer;

        // Limit the maximum chunk size.
        if (remains > MaxChunk) {
            // A 2700-byte file goes as ten 255-byte chunks and a final 150-byte chunk.
            remains = MaxChunk;
        }

        // Header the start message.
        if (pointer == 0) {
            RoboInterface.StartFileTransfer((uint) file.data.Length, file.name);
        }

        var data = new byte[remains];
        Array.Copy(file.data, pointer, data, 0, remains);
        target = RoboInterface.FileTransferChunk(data);

        pointer += remains;
    }

    public static void Send(string name, byte[] data) {
        var file = new File();
        file.name = name;
        file.data = data;

        order.Enqueue(file);

        SendNext();
    }

    public void TestSend() {
        const int size = 100 * 27;
        var data = new byte[size];

        // 100 lines of 'ABCDEFGHIJKLMNOPQRSTUVWXYZ\n'
        for (int line = 0; line < 100; line++) {
            for (int letter = 0; letter < 27; letter++) {
                // New line at the end.
                if (letter == 26) {
                    data[line * 27 + letter] = 10;
                } else {
                    // ASCII A to Z.
                    data[line * 27 + letter] = (byte) (letter + 65);
                }
            }
        }

        Send("test textfile.txt", data);
    }
}
