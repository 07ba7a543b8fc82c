/*
 * Builds a multi-line version text for a UI label when the component starts. Three versions come
 * from compiled constants and two are requested from files in the streaming assets folder. The
 * coroutine issues both file requests and then yields frame by frame until both callbacks have set
 * their flags. Only then does it compose the text and assign it. The two callbacks are the only
 * writers of the file-based version strings and their flags.
 */
using System.Collections;
using Finn;
using UnityEngine;

namespace Finn
{
	public class AppVersion : MonoBehaviour
	{
		public UILabel TextLabel;

        bool didGetExporterVersion = false;
        bool didGetPreparerVersion = false;
        string exporterVersion;
        string preparerVersion;

		void Start()
		{
			StartCoroutine(Co_LoadVersionString());
		}

		IEnumerator Co_LoadVersionString()
		{			
            string bundleVersion = BundleVersionBindings.BundleVersion;
            string readerVersion = PicturebookReaderVersion.VERSION_STRING;
            string templateVersion = TemplateVersion.VERSION_STRING;

            VersionFromFile preparerVersionFromFile = new VersionFromFile();
            // Both requests are issued before the wait loop, which then waits for the two
            // callbacks in either order.
            preparerVersionFromFile.RequestVersionFromStreamingAssetsFile("template_preparer_version.txt", didGetPreparerVersionCallback);

            VersionFromFile exporterVersionFromFile = new VersionFromFile();
            exporterVersionFromFile.RequestVersionFromStreamingAssetsFile("exporter_version.txt", didGetExporterVersionCallback);

            while(!didGetExporterVersion || !didGetPreparerVersion)
            {
                yield return null;
            }

            Debug.Log("Add BundleVersion to Imprint: " + bundleVersion);
            Debug.Log("Add ReaderVersion to Imprint: " + readerVersion);
            Debug.Log("Add TemplateVersion to Imprint: " + templateVersion);
            Debug.Log("Add PreparerVersion to Imprint: " + preparerVersion);
            Debug.Log("Add ExporterVersion to Imprint: " + exporterVersion);

			string imprint = "Version: " + bundleVersion + "\nReader: " + readerVersion + "\nTemplate: " + templateVersion;

            // The preparer line is left out when its version is null or empty, while the exporter
            // line is always appended, even when its version is empty.
            if(!string.IsNullOrEmpty(preparerVersion))
            {
                imprint += "\nPreparer: " + preparerVersion;
            }

            imprint += "\nExporter: " + exporterVersion;

			TextLabel.text = imprint;
		}

        void didGetExporterVersionCallback(string version)
        {
            exporterVersion = version;
            didGetExporterVersion = true;
        }

        void didGetPreparerVersionCallback(string version)
        {
            preparerVersion = version;
            didGetPreparerVersion = true;
        }
	}
}
