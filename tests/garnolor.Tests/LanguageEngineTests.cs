using garnolor.Lib;
using Xunit;

namespace garnolor.Tests
{
    public class LanguageEngineTests
    {
        [Fact]
        public void ChangeLanguageSwitchesTextsAndKeepsCurrentOnUnknown()
        {
            TestEnvironment.Init();
            LanguageEngine lan = LanguageEngine.GetInstance();

            lan.ChangeLanguage("en");
            Assert.Equal("en", lan.GetLanguageName());
            Assert.Equal("Total: ", lan.GetString("UpdateForm.labelTotal"));
            Assert.Equal("undefine", lan.GetString("UpdateForm.noSuchLabel"));

            lan.ChangeLanguage("xx");
            Assert.Equal("en", lan.GetLanguageName());
            Assert.Equal("Finish", lan.GetString("UpdateForm.buttonClose.Finish"));

            lan.ChangeLanguage("zh");
            Assert.Equal("总计：", lan.GetString("UpdateForm.labelTotal"));
            Assert.Contains("updateform.labeltotal", lan.GetKeys());
            Assert.Contains("总计：", lan.GetValues());
            Assert.Equal(new[] { "zh", "en" }, lan.GetLanguageKeys());
            Assert.Equal(new[] { "中文", "English" }, lan.GetLanguageValues());
        }
    }
}
