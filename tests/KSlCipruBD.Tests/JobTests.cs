#region Namespaces

using Xunit;

#endregion

namespace KSlCipruBD.Tests
{
    // one test for each job of KSlCipruBD, against the application server stand-in
    public class JobTests : IClassFixture<AppServerFixture>
    {
        private readonly AppServerFixture server;

        public JobTests(AppServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void ProgramLogin_gives_the_login_data_or_the_refusal()
        {
            var cipru = new KSlCipru();
            cipru.Set_Appserver("127.0.0.1", server.Port);
            object dataOut;
            string error;

            Assert.Equal(1, cipru.ProgramLogin(new object[] { "luis", "" }, out dataOut, out error));
            Assert.Equal("Login refused: the user and the password are required", error);

            Assert.Equal(0, cipru.ProgramLogin(new object[] { "luis", "secret" }, out dataOut, out error));
            Assert.Equal(new object[] { "luis", "Welcome luis" }, dataOut);
        }
    }
}
