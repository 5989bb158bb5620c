/// <summary>
/// Holds a rewarded video's outcome and picks its display text. A failure the user didn't cancel
/// gets a fixed notice for two publisher types, and other failures get a generic text. A success
/// with star 3 ends in ★3, while star 0 or less gives a short success text.
/// </summary>
public class RewardAdResult
{
    public bool IsSuccess;
    public bool IsUserCancelled;

    public RewardAdResult(bool isSuccess, bool isUserCancelled)
    {
        this.IsSuccess = isSuccess;
        this.IsUserCancelled = isUserCancelled;
    }

    public string GetAdResultMessage(int star)
    {
        if (IsSuccess == false)
        {
            if (IsUserCancelled == false)
            {
                switch (G.BuildSettings.PublisherType)
                {
                    case PublisherType.Beltenex:
                    case PublisherType.Beltenexmolpay:
                        // 퍼블리셔 광고정책에 의해 중복방지에 걸릴땐 안내문구를 출력해준다.
                        return "광고가 모두 소진되었습니다.";
                }
            }
            return ("리워드 동영상 광고\r\n시청 실패");
        }
        else
        {
            if (star > 0)
            {
                return "리워드 동영상 광고\r\n보상: ★" + star;
            }
            else
            {
                return "성공";
            }
        }
    }
}
