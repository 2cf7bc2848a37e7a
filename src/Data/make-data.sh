#!/usr/bin/env bash
# Makes the start data in this folder from its plain sources, with the program's own Hasher
# (build the program first: dotnet build src/App.csproj). Run from this folder.
#   config.json  -> won/woo                (start configuration, AppState2.LoadFullConfig; its one advert
#                   image is won/advert.png, a blank placeholder)
#   catalog.json -> won/CatalogConfigFile  (exam catalog settings, ExamCatalog)
#   content.json -> won/content/ContentDataFileName  (the catalog's one content package, ContentPackage;
#                   its key is the first 8 characters of Hasher.HashKey of the secret in catalog.json;
#                   its bank, ObjectiveSourceField, names the groups, their topics and folders)
#   sources/content/objective/<group>/<topic>.xml -> won/content/objective/<group>/<topic>TopicFileExtension
#                   (the groups' topic files, QuizSet, sealed with the package key; the hidden group's file
#                   also as GetDrillTopicTopicFileExtension, the topic the drill game reads)
#   sources/dictionary/words.json -> GetString3243  (the dictionary's words, SpellChecker, key VocabularyKey)
#   schema.sql   -> wwf                    (bundled database, AppState2.EnsureUserDirectories)
# Plain sources of the other data sit under sources/ (not copied to the output).
# A sealed file is made again only when its source is newer, so what did not change keeps its bytes.
set -euo pipefail
exe=$(realpath "${1:-../bin/Debug/net48/App.exe}")
hasher="System.Reflection.Assembly.LoadFrom(\"$exe\").GetType(\"Dialogs.Hasher\")"

# seal SOURCE DEST [KEY]: the source's bytes sealed with the key as the code opens them.
seal() {
  [ "$2" -nt "$1" ] && return 0
  mkdir -p "$(dirname "$2")"
  csharp -e "var seal = $hasher.GetMethod(\"Seal\", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
    System.IO.File.WriteAllBytes(\"$2\", (byte[])seal.Invoke(null, new object[] { System.IO.File.ReadAllBytes(\"$1\"), \"${3:-}\" }));"
}

# package_key SECRET: a content package's key, the first 8 characters of Hasher.HashKey of its secret.
package_key() {
  csharp -e "System.Console.Write(((string)$hasher.GetMethod(\"HashKey\").Invoke(null, new object[] { \"$1\" })).Substring(0, 8));"
}

seal config.json won/woo
seal catalog.json won/CatalogConfigFile
content_key=$(package_key ContentSecretField)
seal content.json won/content/ContentDataFileName "$content_key"
for topic in sources/content/objective/*/*.xml; do
  rel=${topic#sources/content/}
  seal "$topic" "won/content/${rel%.xml}TopicFileExtension" "$content_key"
done
seal sources/content/objective/general/AllTopics.xml won/content/objective/general/GetDrillTopicTopicFileExtension "$content_key"
seal sources/dictionary/words.json GetString3243 VocabularyKey
[ wwf -nt schema.sql ] || { rm -f wwf && sqlite3 wwf < schema.sql; }

# The notepad (AppState.ReportFolderPath is ZenteVia.lnk/; AppServices.GetProfileData reads Txt/):
#   sources/notepad/exam.json  -> ZenteVia.lnk/exam.rtf     (the recognizer's configuration, ImageProcessor)
#   sources/notepad/layout.txt -> Txt/ProfileDataFileName  (the text layout)
#   ZenteVia.lnk/ZenteVia.lnk and ZenteVia.lnk/instru.lnk: stand-ins for the recognizer's encoder and
#   decoder models, made by stubs/NotepadModels from the configuration's vocabulary.
mkdir -p ZenteVia.lnk Txt
[ ZenteVia.lnk/exam.rtf -nt sources/notepad/exam.json ] || cp sources/notepad/exam.json ZenteVia.lnk/exam.rtf
[ Txt/ProfileDataFileName -nt sources/notepad/layout.txt ] || cp sources/notepad/layout.txt Txt/ProfileDataFileName
{ [ ZenteVia.lnk/instru.lnk -nt sources/notepad/exam.json ] && [ ZenteVia.lnk/instru.lnk -nt ../../stubs/NotepadModels/Program.cs ]; } ||
  dotnet run --project ../../stubs/NotepadModels -- sources/notepad/exam.json ZenteVia.lnk

# Games, terms, literature, find and rounds (sources under sources/games, terms, find, rounds). The
# literature page GetString3249, the course finder's subject tables GetString2909/GetString3246 and
# GetString3247 and the map images GetString870/*.png are read as they are, so they are their own sources.
#   games/maps.json      -> GetString870/wxd   (the map game's list, AppState.ExamRevision)
#   games/<name>.json    -> GetString870/<name>.map  (a map, keyed with its name thrice, first 8 characters)
for map in grid strip; do
  seal sources/games/$map.json GetString870/$map.map "$(echo $map$map$map | cut -c1-8)"
done
seal sources/games/maps.json GetString870/wxd
#   terms/*              -> GetString3255/     (the terms page's catalog, one package with a theory bank)
seal sources/terms/catalog.json GetString3255/CatalogConfigFile
seal sources/terms/content.json GetString3255/terms/ContentDataFileName "$(package_key ContentSecretField)"
seal sources/terms/terms.xml GetString3255/terms/wqx/1/termsTopicFileExtension "$(package_key ContentSecretField)"
#   find/*               -> GetString2909/     (institution catalogs by category, the first also the
#                           find tile's marker; the institutions' subject map; the lookup's glossary)
seal sources/find/degree.xml GetString2909/GetString2960
seal sources/find/ond.xml GetString2909/GetString2962
seal sources/find/empty.xml GetString2909/GetString2964
seal sources/find/empty.xml GetString2909/GetString2966
seal sources/find/institutions.json GetString2909/GetString3244
seal sources/find/glossary.json GetString2909/GetString3245
#   rounds/schedule.json -> GetString3251      (the challenge schedule). Each round's Start in the source
#   counts seconds from when this runs; the second round is open from a day before that to a year after,
#   so the cup has an open round for a year after the data is made (the third starts when it ends).
if [ ! GetString3251 -nt sources/rounds/schedule.json ]; then
  schedule=$(mktemp)
  perl -pe "s/(\"Start\": *)(-?\d+)/\$1.(\$2+$(date +%s))/e" sources/rounds/schedule.json > "$schedule"
  seal "$schedule" GetString3251
  rm "$schedule"
fi

# The sample lecture package (classroom tile, AppState.TemplateFolderPath), from sources/lectures:
#   catalog.json   -> GetString2660/CatalogConfigFile  (names the package folder and its secret)
#   content.json   -> GetString2660/lectures/ContentDataFileName  (with ExtraContentField and a one-group
#                     question bank whose topic file is quiz.xml -> lectures/bank/r1/T1TopicFileExtension)
#   workspace.json -> GetString2660/lectures/workspace.dat  (the folder list, LearnerSession)
#   sample.pdf (a blank one-page document made here), audio.wav, page.html, notes.txt, picture.png
#                  -> GetString2660/lectures/FilesFolderName/<name>CacheFileExtension  (entry files)
#   sample.pdf     -> ../../stubs/Backend/content/FilesFolderName/handoutCacheFileExtension
#                     (the one entry shipped only by the backend stand-in, fetched at LectureEntry.ExportPath())
# Entry files and the folder list are sealed with the package's session key: the first 32 characters of
# Hasher.HashText of the secret followed by its upper-case form (ContentPackage).
lec=sources/lectures
if [ ! -f $lec/sample.pdf ]; then
  pdf=$'%PDF-1.4\n' table=$'0000000000 65535 f \n' n=0
  for obj in '<< /Type /Catalog /Pages 2 0 R >>' '<< /Type /Pages /Kids [3 0 R] /Count 1 >>' \
             '<< /Type /Page /Parent 2 0 R /MediaBox [0 0 200 200] >>'; do
    n=$((n + 1)); table+=$(printf '%010d 00000 n ' ${#pdf})$'\n'; pdf+="$n 0 obj $obj endobj"$'\n'
  done
  printf '%sxref\n0 %d\n%strailer << /Size %d /Root 1 0 R >>\nstartxref\n%d\n%%%%EOF\n' \
    "$pdf" $((n + 1)) "$table" $((n + 1)) ${#pdf} > $lec/sample.pdf
fi
lecture_key=$(package_key LectureSecretField)
session_key=$(csharp -e "System.Console.Write(((string)$hasher.GetMethod(\"HashText\").Invoke(null, new object[] { \"LectureSecretFieldLECTURESECRETFIELD\" })).Substring(0, 32));")
seal $lec/catalog.json GetString2660/CatalogConfigFile
seal $lec/content.json GetString2660/lectures/ContentDataFileName "$lecture_key"
seal $lec/quiz.xml GetString2660/lectures/bank/r1/T1TopicFileExtension "$lecture_key"
seal $lec/workspace.json GetString2660/lectures/workspace.dat "$session_key"
for f in sample.pdf audio.wav page.html notes.txt picture.png; do
  seal $lec/$f GetString2660/lectures/FilesFolderName/${f%.*}CacheFileExtension "$session_key"
done
seal $lec/sample.pdf ../../stubs/Backend/content/FilesFolderName/handoutCacheFileExtension "$session_key"
