public class StageDataList {
	public StageData[] stageDataList;
}

public class StageData {
	public int Type;
	public int Type2;
	public int Type3;
}
