/*
 * Holds an 8 by 8 on/off matrix, a rotation count and a display time for an LED screen block.
 * ByteValueFromMatrix rotates the matrix and packs it into eight row bytes, which both the service
 * and the action send. The XML keeps the unrotated matrix as eight ints.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class ScreenDataHolder : DataHolder
{
	public int rotation;

	private bool[,] matrix_ = new bool[8, 8];
	public bool[,] matrix
	{
		get { return matrix_; }
		set { matrix_ = value; }
	}

	private int time_ = 1;
	public int time
	{
		get { return time_; }
		set { time_ = value; }
	}

	public static byte[] ByteValueFromMatrix(bool[,] matrix, int rotation)
	{
		bool[,] m = matrix;
		// Each pass turns the matrix a quarter turn, so a rotation of 0 or less skips the loop and
		// 5 acts as 1.
		for (int i = 0; i < rotation; i++) {
			bool[,] newm = new bool[8, 8];
			for (int x = 0; x < 8; x++) {
				for (int y = 0; y < 8; y++) {
					newm [x, y] = m [7 - y, x];
				}
			}
			m = newm;
		}
		byte[] byteValue = new byte[8];
		for (int y = 0; y < 8; y++) {
			for (int x = 0; x < 8; x++) {
				if (m [y, x]) {
					// Row y becomes byte y, with column x in bit x, so a row with only columns 0
					// and 2 set gives 5.
					byteValue[y] |= (byte)(1 << x);
				}
			}
		}
		return byteValue;
	}

	public override void RefreshService(StateService service)
	{
		byte[] byteValue = ByteValueFromMatrix (matrix_, rotation);
        service.LedMatrix = byteValue;
	}

	public override StateMachine.Action GetStateMachineAction()
	{
		return new StateMachine.Action ((id) => {
			byte[] byteValue = ByteValueFromMatrix (matrix_, rotation);
			// Times above 10 go out as int.MaxValue and anything else in milliseconds, so 3 sends
			// 3000.
			RoboInterface.Robo_1_1_SetLedScreen (id, action.elementNumber, byteValue, (time_ > 10) ? int.MaxValue : time_ * 1000);
		});
	}

	public override ActionXml CreateActionXml()
	{
		ScreenActionXml sxml = new ScreenActionXml ();
		sxml.type = action.type;
		sxml.index = action.elementNumber;
		// Saves the matrix without rotation, one int per row packed the same way as
		// ByteValueFromMatrix, and the rotation beside it.
		for (int y = 0; y < 8; y++) {
			for (int x = 0; x < 8; x++) {
				if (matrix [y, x]) {
					sxml.rows [y] |= (1 << x);
				}
			}
		}
		sxml.time = time;
		sxml.rotation = rotation;
		return sxml;
	}

	public override void ReadActionXml(ActionXml xml)
	{
		base.ReadActionXml (xml);
		ScreenActionXml sxml = (ScreenActionXml)xml;
		for (int y = 0; y < 8; y++) {
			for (int x = 0; x < 8; x++) {
				matrix [y, x] = !((sxml.rows [y] & (1 << x)) == 0);
			}
		}
		time = sxml.time;
		rotation = sxml.rotation;
	}

	public class ScreenActionXml : ActionXml
	{
		[XmlAttribute("time")]
		public int time;

		[XmlAttribute("rotation")]
		public int rotation;

		[XmlArray("rows")]
		[XmlArrayItem("row")]
		public int[] rows = new int[8];
	}
}
