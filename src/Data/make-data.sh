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
