using System;
using System.IO;
using Xunit;

// 测试共用Journal.db与静态的Cache，不可并行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Journal.Tests
{
    public class DataServiceTests
    {
        /// <summary>
        /// 删除测试程序旁的Journal.db，打开新库
        /// </summary>
        private static DataService Open()
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DataService.dbName));
            return new DataService();
        }

        [Fact]
        public void NewDatabaseSeedsTwoUsersOnce()
        {
            var service = Open();
            Assert.Equal(new[] { "admin", "出纳员" }, service.Find<UserInfo>("1=1 order by Id").ConvertAll(c => c.Name));
            Assert.Equal("admin", service.ToLogon("admin", "admin").Name);
            Assert.Equal("用户名或密码错误", Assert.Throws<Exception>(() => service.ToLogon("admin", "123")).Message);

            service = new DataService();
            Assert.Equal(2, service.Find<UserInfo>("1=1").Count);
            Assert.Equal("出纳员", service.ToLogon("出纳员", "123").Name);
        }
    }
}
