/*
 * Checks that each boolean reissue flag on XhsSystemConfig maps to one bit of
 * ReissuriMessageTypeOption, and that DangerKeywordsList is split from DangerKeywords.
 */
using Ixtavik.XhsMsgWebSocket.Model.Dto;

namespace Ixtavik.Client.Core.Tests;

public class XhsSystemConfigTests
{
    /// <summary>
    /// Property name to bit index; bits 2 and 3 have no entry.
    /// </summary>
    private static readonly Dictionary<string, int> FlagBits = new()
    {
        [nameof(XhsSystemConfig.EnablePaySend)] = 0,
        [nameof(XhsSystemConfig.EnableConfirmSend)] = 1,
        [nameof(XhsSystemConfig.EnableRefundCreatedSend)] = 4,
        [nameof(XhsSystemConfig.EnableUnConfirmRestrictSend)] = 5,
        [nameof(XhsSystemConfig.EnableBlackListRestrictAlertMsgSend)] = 6,
        [nameof(XhsSystemConfig.EnableRefundCountRestrictAlertMsgSend)] = 7,
        [nameof(XhsSystemConfig.EnableRefundDisableSend)] = 8,
        [nameof(XhsSystemConfig.EnableAldsLimitAlertSend)] = 9,
        [nameof(XhsSystemConfig.EnableRefundSuccessSend)] = 10,
        [nameof(XhsSystemConfig.EnableSendConfirmSend)] = 11,
        [nameof(XhsSystemConfig.EnableOpenSend)] = 12,
    };

    [Fact]
    public void ReissueFlags_EachSetsAndClearsOnlyItsOwnBit()
    {
        foreach (var (name, bit) in FlagBits)
        {
            var property = typeof(XhsSystemConfig).GetProperty(name)!;
            var config = new XhsSystemConfig();
            property.SetValue(config, true);
            // On a fresh config one flag sets only its bit, e.g. EnableRefundCreatedSend gives 1UL
            // << 4 = 16, and only that flag reads back true.
            Assert.Equal(1UL << bit, config.ReissuriMessageTypeOption);
            Assert.Equal([name], FlagBits.Keys.Where(n => (bool)typeof(XhsSystemConfig).GetProperty(n)!.GetValue(config)!));

            // From all bits set, clearing one flag must leave every other bit untouched.
            config.ReissuriMessageTypeOption = ulong.MaxValue;
            property.SetValue(config, false);
            Assert.Equal(~(1UL << bit), config.ReissuriMessageTypeOption);
        }
    }

    [Fact]
    public void DangerKeywordsList_SplitsOnBothCommasAndFollowsNewText()
    {
        var config = new XhsSystemConfig();
        Assert.Empty(config.DangerKeywordsList);

        // Splits on both ASCII and full-width commas and drops empty pieces.
        config.DangerKeywords = "加微信,私下交易，转账,,";
        Assert.Equal(["加微信", "私下交易", "转账"], config.DangerKeywordsList);

        // The list follows the new text after reassignment.
        config.DangerKeywords = "刷单";
        Assert.Equal(["刷单"], config.DangerKeywordsList);
    }
}
