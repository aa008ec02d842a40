/*
 * Holds, as settable strings, a sender value and a send path for each of several e-send routes: a
 * general one, Argus, Healthlink and three numbered others. Every property starts null.
 */
namespace RenleRio {
	public class ESendPaths {
		public string ArgusEsendFrom { get; set; }
		public string ArgusSendPath { get; set; }
		public string EsendFrom { get; set; }
		public string EsendPath { get; set; }
		public string HealthlinkEsendFrom { get; set; }
		public string HealthlinkSendPath { get; set; }
		public string OtherEProv3EsendPath { get; set; }
		public string OtherEProv3From { get; set; }
		public string OtherEProv4EsendPath { get; set; }
		public string OtherEProv4From { get; set; }
		public string OtherEProv5EsendPath { get; set; }
		public string OtherEProv5From { get; set; }
	}
}
