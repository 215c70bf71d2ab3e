/*
 * Reads a cue sheet line by line into a list of track records, each holding a title, a performer,
 * the current audio file name and two index positions converted from minutes:seconds:frames to
 * sector numbers. The list is created only inside line parsing, so the track getters depend on
 * ParseCueFile having read lines. Each FILE line sets the file name that later TRACK lines copy.
 * PERFORMER and TITLE lines go to the album before the first TRACK and to the latest track after
 * it. A referenced WAV file is swapped for an APE or FLAC file of the same name beside the cue
 * sheet when one exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;


namespace MideRa.Utils
{
	class CueTrack
	{
		public string  sTitle;
		public string  sPerformer;
		public string  sFile;
		public Int64 nTrackId;
		public Int64 nIndex0;
		public Int64 nIndex1;
	}

	class CueFile
	{
		List<CueTrack> cueTracks;
		string m_sFilePath;
		string m_sFileName;
		string m_sTitle;
		string m_sPerformer;

		public Boolean ParseCueFile(string file)
		{
			// The path is stored even when the checks below return false.
			m_sFilePath = file;
			if (!File.Exists(file))
				return false;
			FileInfo fInfo = new FileInfo(file);
			if (fInfo.Length == 0)
				return false;
			// Missing, empty and over-1 MiB files all give false, and no line is parsed for them.
			if (fInfo.Length > 1024 * 1024)
				return false;
			string[] strLines = File.ReadAllLines(m_sFilePath);
			for (int n = 0; n < strLines.Length; n++)
				ParseLine(strLines[n]);
			return true;
		}

        public CueTrack GetTrackInfo(Int64 index)
        {
            // The index is the zero-based position in parse order, not the TRACK number written in
            // the sheet.
            return cueTracks.ElementAt((int)index);
        }

		public Int64 GetTracksCount()
		{
			return cueTracks.Count;
		}

		public string GetAudioFileName(Int64 nIndex)
		{
			string dirName = Path.GetDirectoryName(m_sFilePath);
			// The file name is joined to the cue sheet's folder with a backslash, and an empty
			// string is returned when no file exists at that path.
			string fullName = dirName + "\\";
			fullName = fullName + GetTrackInfo(nIndex).sFile;
			if (File.Exists(fullName))
				return fullName;
			else
				return "";
		}

		private void ParseLine(string line)
		{
			line = line.Trim();
			string strKeyWord = GetNextParam(ref line);
			Int64 s;

			if (cueTracks == null)
			{
				cueTracks = new List<CueTrack>();
				// s is the index of the latest track, or -1 before any TRACK line, and it decides
				// whether PERFORMER and TITLE go to the album or to a track.
				s = -1;
			}
			else
				s = cueTracks.Count - 1;
			if (strKeyWord == "FILE")
			{
				m_sFileName = GetNextParam(ref line);
				NormalizeFileName(m_sFilePath, ref m_sFileName);
			}
			if (strKeyWord == "PERFORMER")
			{
				if (s >= 0)
					cueTracks[(Int32)s].sPerformer = GetNextParam(ref line);
				else
					m_sPerformer = GetNextParam(ref line);
			}
			if (strKeyWord == "TITLE")
			{
				if (s >= 0)
					cueTracks[(int)s].sTitle = GetNextParam(ref line);
				else
					m_sTitle = GetNextParam(ref line);
			}
			if (strKeyWord == "TRACK")
			{
				CueTrack cueTrack = new CueTrack();
				cueTrack.nIndex0 = cueTrack.nIndex1 = 0;
				// A non-numeric track number makes Int64.Parse throw, and the exception leaves
				// ParseCueFile.
				cueTrack.nTrackId = Int64.Parse(GetNextParam(ref line));
				cueTrack.sFile = m_sFileName;
				cueTracks.Add(cueTrack);
			}
			// INDEX lines that come before any TRACK are ignored.
			if (strKeyWord == "INDEX" && s >= 0)
			{
				Int64 nIndexNum = Int64.Parse(GetNextParam(ref line));
				string nMSF  = GetNextParam(ref line);
				Int64 nLBA = 0;
				// Only the eight-character mm:ss:ff form is converted, and any other length stores
				// 0. For example, 03:15:40 passes M=3, S=15, F=40.
				if (nMSF.Length == 8)
					nLBA = MSFToLBA((byte)Int32.Parse(nMSF.Substring(0, 2)), (byte)Int32.Parse(nMSF.Substring(3, 2)), (byte)Int32.Parse(nMSF.Substring(6, 2)));
				// Index 0 goes to nIndex0, and every other index number overwrites nIndex1.
				if (nIndexNum == 0)
					cueTracks[(Int32)s].nIndex0 = nLBA;
				else
					cueTracks[(Int32)s].nIndex1 = nLBA;
			}
		}

		private Int64 MSFToLBA(byte nM, byte nS, byte nF)
		{
			// For example, 03:15:40 gives (3*60+15)*75+40 = 14665, then minus 150 = 14515. Minutes
			// of 90 or more skip the subtraction.
			Int64 l = nM * 60 + nS;
			l *= 75;
			l += nF;
			if (nM < 90)
				l -= 150;
			return l;
		}

		private void NormalizeFileName(string sCueFilePath, ref string sWaveFileName)
		{
			string sFilePath = Path.GetDirectoryName(sCueFilePath);
			string sFileTitle = Path.GetFileNameWithoutExtension(sWaveFileName);
			string sFileExt = Path.GetExtension(sWaveFileName);
			string sFileNameWOExt = sFilePath + "\\";
			sFileNameWOExt = sFileNameWOExt + sFileTitle;
			string sCheckedFile;
			sCheckedFile = sFileExt;
			sCheckedFile = sCheckedFile.ToLower();
			// Only .wav or .wave in any letter case is checked, and .ape is tried before .flac.
			// The stored name loses its folder, so it stays relative to the cue sheet.
			if (sCheckedFile == ".wav" || sCheckedFile == ".wave")
			{
				sCheckedFile = ".ape";
				if (File.Exists(sFileNameWOExt + sCheckedFile))
				{
					sWaveFileName = sFileTitle;
					sWaveFileName += sCheckedFile;
					return;
				}
				sCheckedFile = ".flac";
				if (File.Exists(sFileNameWOExt + sCheckedFile))
				{
					sWaveFileName = sFileTitle;
					sWaveFileName += sCheckedFile;
				}
			}
		}

		/// <summary>
		/// Removes the first token from line and leaves the trimmed rest in line. A quoted token
		/// returns its inner text, while an opening quote with no closing one falls through to the
		/// space split and keeps the quote. For example, "My Song" extra returns My Song and leaves
		/// extra.
		/// </summary>
		private string GetNextParam(ref string line)
		{
			if (line.Length == 0)
				return "";
			string sRes;
			int nIndex;
			if (line.ElementAt(0) == '\"')
			{
				nIndex = line.IndexOf("\"", 1);
				if (nIndex != -1)
				{
					sRes = line.Substring(1, nIndex - 1);
					line = line.Substring(nIndex + 1).Trim();
					return sRes;
				}
			}
			nIndex = line.IndexOf(' ');
			if (nIndex == -1)
			{
				sRes = line;
				line = "";
				return sRes;
			}
			sRes = line.Remove(nIndex);
			line = line.Substring(nIndex).Trim();
			return sRes;
		}
	}
}
