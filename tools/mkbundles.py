#!/usr/bin/env python3
"""Builds the plain asset bundles of the repo's Assets/ (see DESIGN.md, "Data").

Rules:
- one bundle for every directory under Assets/Art/ab/ (not ab itself, nor prefabs, prefabs/Scenes
  and sounds), listing every file beneath it, recursively; bundle path = the directory's path,
  lowercased ("assets/art/ab/configs");
- one bundle for every file directly in Assets/Art/ab/sounds/, Assets/Art/ab/prefabs/,
  prefabs/Scenes/ and prefabs/ui/ (what the loaders name one by one), bundle path = the file's path
  without its extension, lowercased; files of one folder that share that stem (a sound prefab and
  its clip) share the bundle;
- inside a bundle, files are sorted by path without extension, a .prefab before its namesakes
  (the stand-in's LoadAsset takes the first file whose name matches);
- bundle file = sha1(bundle path) + ".ab" in Assets/StreamingAssets, one listed file a line
  (relative to Assets/, "\n" ends); stale .ab files there are deleted;
- Assets/StreamingAssets/allinfos.ini: CRLF, per bundle: file name, short name, bundle path,
  content hash (sha1 over each listed file's path and bytes), dependency count and the
  dependencies' file names (every bundle whose file an "asset:<name>" of this bundle's prefabs and
  .asset files names, when this bundle has no file of that name; the smallest such bundle;
  dependencies of dependencies too, deepest first), separator "#".

Usage: python3 tools/mkbundles.py [REPO]   (default: the current directory)
"""
import hashlib
import os
import sys

SEPARATOR = "#"
# Folders whose files are each a bundle (the loaders name them one by one): sounds, the prefabs
# that LoadMgr.LoadGameObject loads, the star and map scenes, and the UI folder's sprite holders.
WHOLE_SKIP = ("art/ab/prefabs", "art/ab/sounds", "art/ab/prefabs/scenes")


def alone(parts):
    """parts: a file's path below Assets/, split (Art/ab/<top>/...)."""
    top = parts[2].lower()
    if top == "sounds":
        return len(parts) == 4
    if top == "prefabs":
        return len(parts) == 4 or (len(parts) == 5 and parts[3].lower() in ("scenes", "ui"))
    return False


def sha1(data):
    return hashlib.sha1(data).hexdigest()


def sort_key(rel):
    stem, ext = os.path.splitext(rel)
    return (stem.lower(), 0 if ext.lower() == ".prefab" else 1, ext.lower(), rel)


def main():
    repo = os.path.abspath(sys.argv[1] if len(sys.argv) > 1 else ".")
    assets = os.path.join(repo, "Assets")
    ab_root = os.path.join(assets, "Art", "ab")
    out = os.path.join(assets, "StreamingAssets")
    if not os.path.isdir(ab_root):
        sys.exit("no " + ab_root)

    def rel(path):
        return os.path.relpath(path, assets).replace(os.sep, "/")

    bundles = {}  # bundle path -> list of files relative to Assets/

    def add(bpath, files):
        if bpath in bundles:
            sys.exit("two bundles named " + bpath)
        bundles[bpath] = sorted(files, key=sort_key)

    all_files = []
    for d, dirs, files in os.walk(ab_root):
        dirs[:] = sorted(x for x in dirs if not x.startswith("."))
        for f in sorted(files):
            if not f.startswith("."):
                all_files.append(rel(os.path.join(d, f)))
        r = rel(d)
        # The folders packed one file a bundle are no bundles themselves.
        if d != ab_root and r.lower() not in WHOLE_SKIP:
            add(("assets/" + r).lower(), [])

    # Directory bundles: every file beneath.
    for bpath in list(bundles):
        prefix = bpath[len("assets/"):] + "/"
        bundles[bpath] = sorted((f for f in all_files if f.lower().startswith(prefix)), key=sort_key)

    # One-file bundles under the alone folders, grouped by stem.
    groups = {}
    for f in all_files:
        parts = f.split("/")  # Art/ab/<top>/...
        if alone(parts):
            groups.setdefault(("assets/" + os.path.splitext(f)[0]).lower(), []).append(f)
    for bpath, files in groups.items():
        add(bpath, files)

    # Dependencies from "asset:<name>" references.
    import re, json
    def stems(files):
        r = set()
        for f in files:
            b = os.path.basename(f).lower()
            r.add(b); r.add(os.path.splitext(b)[0])
        return r
    bundle_stems = {b: stems(fs) for b, fs in bundles.items()}
    direct = {}
    for bpath, files in bundles.items():
        deps = []
        for f in files:
            if not f.lower().endswith((".prefab", ".asset")):
                continue
            text = open(os.path.join(assets, f), encoding="utf-8").read()
            for ref in sorted(set(re.findall(r'"asset:([^"]+)"', text))):
                n = ref.lower()
                if n in bundle_stems[bpath]:
                    continue
                cands = [b for b in bundles if n in bundle_stems[b]]
                if not cands:
                    continue  # art with no file: a blank placeholder
                best = min(cands, key=lambda b: (len(bundles[b]), b))
                if best not in deps:
                    deps.append(best)
        direct[bpath] = deps
    def closure(b, seen, order):
        for d in direct[b]:
            if d in seen:
                continue
            seen.add(d)
            closure(d, seen, order)
            order.append(d)
    alldeps = {}
    for b in bundles:
        order = []
        closure(b, {b}, order)
        alldeps[b] = order

    os.makedirs(out, exist_ok=True)
    wanted = {}
    records = []
    for bpath in sorted(bundles):
        files = bundles[bpath]
        name = sha1(bpath.encode("utf-8")) + ".ab"
        body = "".join(f + "\n" for f in files).encode("utf-8")
        wanted[name] = body
        h = hashlib.sha1()
        for f in files:
            h.update(f.encode("utf-8") + b"\0")
            with open(os.path.join(assets, f), "rb") as fh:
                h.update(fh.read())
            h.update(b"\0")
        deps = [sha1(d.encode("utf-8")) + ".ab" for d in alldeps[bpath]]
        records += [name, bpath.rsplit("/", 1)[-1], bpath, h.hexdigest(), str(len(deps))] + deps + [SEPARATOR]

    for f in os.listdir(out):
        if f.endswith(".ab") and f not in wanted:
            os.remove(os.path.join(out, f))
    for name, body in wanted.items():
        p = os.path.join(out, name)
        if not os.path.exists(p) or open(p, "rb").read() != body:
            with open(p, "wb") as fh:
                fh.write(body)
    ini = ("\r\n".join(records) + "\r\n").encode("utf-8")
    with open(os.path.join(out, "allinfos.ini"), "wb") as fh:
        fh.write(ini)
    print("%d bundles" % len(bundles))
    for bpath in sorted(bundles):
        print("  %s  %s  (%d files)" % (sha1(bpath.encode()) , bpath, len(bundles[bpath])))


if __name__ == "__main__":
    main()
