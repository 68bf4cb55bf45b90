using System;
using System.IO;
using System.Reflection;
using StackExchange.Redis;
using Xunit;

namespace UpDateImg.Tests
{
    /// <summary>The server as Main starts it: the HTTP listener, the SMS gateway and the timer's jobs.</summary>
    [Collection("Server")]
    public class ServerTests
    {
        [Fact]
        public void GetLineCount_answers_the_queue_count_and_stores_it_in_Redis()
        {
            Assert.Equal("1", ServerFixture.Get("?GetLineCount=1"));
            using (var redis = ConnectionMultiplexer.Connect("127.0.0.1:6379"))
                Assert.Equal("1", (string)redis.GetDatabase(1).StringGet("LineUpCount"));
        }

        [Fact]
        public void Unknown_ActionTag_answers_the_empty_result()
        {
            Assert.Equal("{\"IsOK\":false,\"Description\":\"\",\"Data\":null,\"RType\":0}", ServerFixture.Get("?ActionTag=NoSuchAction"));
        }

        [Fact]
        public void Send_ShortMsg_hands_the_message_to_the_gateway()
        {
            string answer = ServerFixture.Get("?ActionTag=Send_ShortMsg&Mobile=13800138000&Msg=" + Uri.EscapeDataString("验证码1234"));
            Assert.Contains("\"IsOK\":true", answer);
            Assert.Contains("13800138000\t验证码1234", File.ReadAllText(ServerFixture.SmsLog));
        }

        [Fact]
        public void Send_ShortMsg_refuses_what_is_no_mobile_number()
        {
            Assert.Contains("不是一个有效的手机号", ServerFixture.Get("?ActionTag=Send_ShortMsg&Mobile=12345&Msg=hi"));
            Assert.Contains("无效的手机号或为空的短信内容", ServerFixture.Get("?ActionTag=Send_ShortMsg&Mobile=13800138000&Msg=%20"));
        }
    }
}
