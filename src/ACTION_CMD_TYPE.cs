// Command numbers of the JSON messages exchanged with the native activity: "cmd" carries the number as a string.
public enum ACTION_CMD_TYPE
{
	ACT_CMD_INIT = 1,
	ACT_CMD_PRIVACY = 2,
	ACT_CMD_VIDEO = 3,
	ACT_CMD_INSERT = 4,
	ACT_CMD_BANNER = 5,
	ACT_CMD_CLOSEBANNER = 6,
	ACT_CMD_VIDEO_CAL = 7,
	ACT_CMD_VIDEO_CAL1 = 8,
	ACT_CMD_INSERT_SHOW_CAL = 9
}
