/*
 * Event arguments carrying integer x and y values plus a one-byte type.
 */
using System;

public class BubbleInfoEvent : EventArgs
{
	public int x;
	public int y;
	public byte type;
	
	public BubbleInfoEvent(int x, int y, byte type)
	{
		this.x = x;
		this.y = y;
		this.type = type;
	}
}
