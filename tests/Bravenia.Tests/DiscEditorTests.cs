/*
 * Drives DiscEditorManager with a new DiscModel and the English AuthoringServerProxy and checks
 * what reaches the model. xUnit builds a new instance for each test, so the constructor's setup
 * runs before every test and no state passes between tests. Expected template, category and
 * transition ids are read from the menu catalogue embedded in the ASProxy assembly rather than
 * written out, so the tests follow that catalogue.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using ASProxy;
using Bravenia.Logic.DiscEditor;
using Bravenia.Model;
using Xunit;

namespace Bravenia.Tests
{
    public class DiscEditorTests
    {
        private readonly DiscModel m_model = new DiscModel();
        private readonly DiscEditorManager m_editor = new DiscEditorManager();
        private readonly XmlDocument m_catalogue = new XmlDocument();

        public DiscEditorTests()
        {
            using (Stream stream = typeof(AuthoringServerProxy).Assembly.GetManifestResourceStream("ASProxy.MenuCatalogue.xml"))
                m_catalogue.Load(stream);
            // Setup runs in this order: server interface, disc-type templates, model, then
            // Initialize, so every test starts from an initialized editor bound to m_model.
            m_editor.SetAuthoringServerInterface(new AuthoringServerProxy(LangType.English));
            m_editor.LoadTemplateForDiscTypeSelect();
            m_editor.SetDiscModel(m_model);
            m_editor.Initialize();
        }

        /// <summary>
        /// Returns the id attribute of the first node xpath selects; a path selecting nothing ends
        /// in a NullReferenceException and a non-element in an InvalidCastException, either of
        /// which fails the test.
        /// </summary>
        private string CatalogueID(string xpath)
        {
            return ((XmlElement)m_catalogue.SelectSingleNode(xpath)).GetAttribute("id");
        }

        private static DiscFormatSelect Format(DISC_FORMAT format)
        {
            DiscFormatSelect select = new DiscFormatSelect();
            select.SetDiscFormat(format);
            return select;
        }

        [Fact]
        public void ChoosingAFormatOffersTheUsableTemplatesAndTrimsTheSlideshowMusic()
        {
            // 35 songs are more than DVD keeps: BD is expected to leave all 35, DVD to cut both
            // lists to 32, and the usable templates are expected to number 7.
            uint usable = 0;
            ArrayList music = new ArrayList();
            for (int i = 0; i < 35; i++)
                music.Add(new MusicInfo { MusicPath = "song" + i + ".mp3" });
            m_model.GetSlideShow().SetAudioFile(music);

            Assert.True(m_editor.GetUsableTemplates(ref usable));
            Assert.Equal(7u, usable);
            Assert.True(m_editor.SetDiscFormat(Format(DISC_FORMAT.BD)));
            Assert.Equal(35, m_model.GetSlideShow().GetAudioFile().Count);
            Assert.True(m_editor.SetDiscFormat(Format(DISC_FORMAT.DVD)));
            Assert.Equal(DISC_FORMAT.DISC_FORMAT_DVD_VIDEO, m_editor.GetDiscFormat().GetDiscFormat());
            Assert.Equal(32, m_model.GetSlideShow().GetAudioFile().Count);
            Assert.Equal(32, m_model.GetSlideShow().GetAudioFileAndProperty().Count);
        }

        [Fact]
        public void TheModelsTemplateIsFoundInItsFormatsCatalogue()
        {
            // The model's template is the second in the first category of discType 2; the test
            // pairs that disc type with BD, where its category is expected to be found, and
            // expects no category once DVD is chosen.
            m_model.GetDiscTemplate().SetTemplateID(CatalogueID("/catalogue/discType[@id='2']/category/template[2]"));
            m_editor.SetDiscFormat(Format(DISC_FORMAT.BD));

            Assert.True(m_editor.LoadDefaultTemplateOfAllFormat());
            Assert.True(m_editor.LoadCategoryID());
            Assert.Equal(CatalogueID("/catalogue/discType[@id='2']/category"), m_model.GetDiscTemplate().GetCategoryID());

            m_editor.SetDiscFormat(Format(DISC_FORMAT.DVD));
            Assert.False(m_editor.LoadCategoryID());
        }

        [Fact]
        public void TheSlideshowStartsWithTheFirstTransitionAndSavesTheChosenOne()
        {
            // A new model is expected to start with the catalogue's first transition.
            Assert.Equal(CatalogueID("/catalogue/transition[1]"), m_model.GetSlideShow().GetTransitionID());
            m_model.GetSlideShow().SetAudioFile(new ArrayList { new MusicInfo { MusicPath = "song.mp3" } });
            m_editor.SetDiscFormat(Format(DISC_FORMAT.DVD));
            Assert.True(m_editor.InitlizeSlideShowCollection());
            SlideShowCollection slideShow = m_editor.GetSlideShowCollection();
            // With one song the collection is expected to hold two entries, and setting its own
            // audio list back keeps one song.
            Assert.Equal(2, slideShow.GetSlideShowCollection().Count);
            slideShow.SetAudioFile(slideShow.GetAudioFile());
            Assert.Single(slideShow.GetAudioFile());

            slideShow.PictureSpan = 8;
            // Index 1 is expected to pick transition[2], as XPath positions start at 1; saving
            // then copies that transition, the name Slide and the span 8 into the model.
            Assert.True(m_editor.ChangeTransitionType(1));
            Assert.True(m_editor.SaveSlideShow(slideShow));

            Assert.Equal(CatalogueID("/catalogue/transition[2]"), m_model.GetSlideShow().GetTransitionID());
            Assert.Equal("Slide", m_model.GetSlideShow().GetName());
            Assert.Equal(8u, m_model.GetSlideShow().GetShowPictureSpan());
        }

        [Fact]
        public void DetailSettingsStartFromTheRegionalConfiguration()
        {
            DetailSettingInfo detail = m_model.GetDetailSetting();
            detail.SetVideoSystemModel(VIDEO_SYSTEM_MODEL.PAL);
            detail.SetFirstDayForOneweek(DayOfWeek.Monday);
            detail.SetDateFormat("dd.MM.yyyy");
            // Initialize is expected to overwrite the values set above with NTSC, Sunday and
            // yyyy/MM/dd.
            m_editor.Initialize();
            Assert.Equal(VIDEO_SYSTEM_MODEL.NTSC, detail.GetVideoSystemModel());
            Assert.Equal(DayOfWeek.Sunday, detail.GetFirstDayForOneweek());
            Assert.Equal("yyyy/MM/dd", detail.GetDateFormat());

            // Changes go through a copy that is then saved, and the saved PAL is expected in the
            // model.
            DetailSettingInfo changed = new DetailSettingInfo(detail);
            changed.SetVideoSystemModel(VIDEO_SYSTEM_MODEL.PAL);
            changed.ASPathWorkFolder = Path.GetTempPath();
            Assert.True(m_editor.SaveDetailSettingInfo(changed));
            Assert.Equal(VIDEO_SYSTEM_MODEL.PAL, m_model.GetDetailSetting().GetVideoSystemModel());

            // Choosing BD is expected to bring NTSC back while keeping the saved work folder.
            m_editor.SetDiscFormat(Format(DISC_FORMAT.BD));
            Assert.Equal(VIDEO_SYSTEM_MODEL.NTSC, m_model.GetDetailSetting().GetVideoSystemModel());
            Assert.Equal(Path.GetTempPath(), m_model.GetDetailSetting().ASPathWorkFolder);
        }

        private class StopRecorder : IDiscEditorCallBackImpl
        {
            public int Stops;
            public void NotifyStopProgram(Bravenia.Logic.DiscExportor.stopProgram method) { Stops++; }
        }

        [Fact]
        public void AShutdownStopsTheProgramUntilTheEditorIsDisposed()
        {
            StopRecorder recorder = new StopRecorder();
            m_editor.SetCallBackImplInterface(recorder);
            m_editor.SetUItype(DayOfWeek.Monday);
            // SystemPower.EndSession reaches the editor only while a power subject is registered;
            // a count of 1 shows the call after Dispose no longer reaches the recorder.
            Bravenia.Utility.SystemPower.EndSession();
            m_editor.Dispose();
            Bravenia.Utility.SystemPower.EndSession();
            Assert.Equal(1, recorder.Stops);
        }

        [Fact]
        public void TheDiscTitleAndStateReachTheModel()
        {
            Assert.True(m_editor.SetDiscTitle("Trip"));
            Assert.True(m_editor.SetDiscState(DISC_STATE.DS_APPEND));
            Assert.Equal("Trip", m_editor.GetDiscTitle());
            Assert.Equal(DISC_STATE.DS_APPEND, m_model.GetDiscState());
        }
    }
}
