# Stand-in for the blog service that Ixraro talks to (the real one cannot be
# reached here). It is small and only meant for running Ixraro and its tests
# locally: XML-RPC (Blogger / MetaWeblog) at /xmlrpc, blog pages, stylesheets,
# stored files and a sign-in form, with state kept in memory while it runs.
#
# Usage: python3 bloxservice.py PORT DATAFILE
import html
import json
import os
import secrets
import struct
import sys
import threading
import zlib
from datetime import datetime
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit
from xmlrpc.client import Fault
from xmlrpc.server import SimpleXMLRPCDispatcher

POST_PAGE = "/html/1310721,262146,13.html"
MONTHS = ["stycznia", "lutego", "marca", "kwietnia", "maja", "czerwca", "lipca",
          "sierpnia", "września", "października", "listopada", "grudnia"]


def png(width, height, rgb):
    """Minimal PNG encoder: a solid-colour 8-bit RGB image."""
    def chunk(kind, data):
        return (struct.pack(">I", len(data)) + kind + data
                + struct.pack(">I", zlib.crc32(kind + data) & 0xFFFFFFFF))
    raw = (b"\x00" + bytes(rgb) * width) * height
    return (b"\x89PNG\r\n\x1a\n"
            + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(raw)) + chunk(b"IEND", b""))


def stylesheet(blog):
    return "\n".join([
        "/* Arkusz stylów bloga „%s” */" % blog["title"],
        "body { background: url(/resource/tlo.png); font-family: Georgia, serif; color: #333; }",
        ".BlogWpisBox { background: url('/resource/ramka.png'); margin: 1em 0; padding: 8px; }",
        ".Cytat { font-style: italic; color: #555; } /* Ixraro */",
        ".Ramka { border: 1px solid #888; padding: 4px; } /* Ixraro */",
        ".Wazne { font-weight: bold; color: #a00; } /* Ixraro: ważne */",
        ".Data { font-size: 85%; color: #777; }",
        ".Stopka { font-size: 80%; text-align: center; }", ""])


class Store:
    def __init__(self, path, base):
        with open(path, encoding="utf-8") as f:
            data = json.load(f)
        self.lock = threading.Lock()
        self.base, self.user, self.password = base, data["user"], data["password"]
        self.blogs, self.posts, self.tokens = {}, {}, set()
        for b in data["blogs"]:
            blog = {"id": str(b["id"]), "name": b["name"], "title": b.get("title", b["name"]),
                    "linkInstalled": bool(b.get("linkInstalled")),
                    "categories": list(b.get("categories", [])), "files": {}}
            blog["url"] = base + "/" + blog["name"]
            for name, rgb in (("tlo.png", (250, 244, 230)), ("ramka.png", (200, 200, 200)),
                              ("foto.png", (60, 120, 200))):
                blog["files"][name] = (png(16, 16, rgb), "image/png")
            css = stylesheet(blog).encode("cp1250", "replace")
            blog["files"][blog["name"] + ".css"] = (css, "text/css; charset=windows-1250")
            self.blogs[blog["id"]] = blog
            for p in b.get("posts", []):
                self.add_post(blog, str(p["id"]), p.get("title", ""),
                              p.get("description", "").replace("{blogurl}", blog["url"]),
                              p.get("category", ""), p.get("author", self.user),
                              datetime.fromisoformat(p["date"]), p.get("draft", False))
        self.next_id = max([int(i) for i in self.posts if i.isdigit()] + [1000]) + 1

    def add_post(self, blog, pid, title, description, category, author, date, draft, hidden=False):
        if category and category not in blog["categories"]:
            blog["categories"].append(category)
        self.posts[pid] = {"id": pid, "blog": blog["id"], "title": title, "description": description,
                           "category": category, "author": author, "date": date,
                           "draft": draft, "hidden": hidden}

    def recent(self, blog, n=None):
        posts = [p for p in self.posts.values() if p["blog"] == blog["id"]]
        posts.sort(key=lambda p: (p["date"], int(p["id"]) if p["id"].isdigit() else 0), reverse=True)
        return posts if n is None else posts[:max(int(n), 0)]

    def blog_by_name(self, name):
        return next((b for b in self.blogs.values() if b["name"] == name), None)


def make_dispatcher(st):
    def auth(user, password):
        if user != st.user or password != st.password:
            raise Fault(801, "Nieprawidłowy login lub hasło.")

    def blog(blogid, user, password):
        auth(user, password)
        if str(blogid) not in st.blogs:
            raise Fault(802, "Nie ma bloga o identyfikatorze %s." % blogid)
        return st.blogs[str(blogid)]

    def post(postid, user, password):
        auth(user, password)
        if str(postid) not in st.posts:
            raise Fault(803, "Nie ma wpisu o identyfikatorze %s." % postid)
        return st.posts[str(postid)]

    def mw(p):
        return {"title": p["title"], "description": p["description"],
                "categories": [p["category"]] if p["category"] else [],
                "guid": p["id"], "author": p["author"]}

    def bl(p):
        return {"content": p["description"], "userid": st.user, "postid": p["id"],
                "dateCreated": p["date"]}

    def fields(s):
        s = s if isinstance(s, dict) else {}
        cats = s.get("categories") or []
        cats = [c for c in ([cats] if isinstance(cats, str) else cats) if isinstance(c, str) and c]
        return (s.get("title") or "", s.get("description") or "", cats[0] if cats else "",
                s.get("author") or st.user, bool(s.get("flNotOnHomePage")))

    def get_users_blogs(appkey, user, password):
        auth(user, password)
        return [{"blogid": b["id"], "url": b["url"], "blogName": b["title"]} for b in st.blogs.values()]

    def mw_recent(blogid, user, password, n):
        with st.lock:
            return [mw(p) for p in st.recent(blog(blogid, user, password), n)]

    def bl_recent(appkey, blogid, user, password, n):
        with st.lock:
            return [bl(p) for p in st.recent(blog(blogid, user, password), n)]

    def new_post(blogid, user, password, s, publish=True):
        with st.lock:
            b = blog(blogid, user, password)
            pid, st.next_id = str(st.next_id), st.next_id + 1
            title, desc, cat, author, hidden = fields(s)
            st.add_post(b, pid, title, desc, cat, author, datetime.now().replace(microsecond=0),
                        not publish, hidden)
            return pid

    def edit_post(postid, user, password, s, publish=True):
        with st.lock:
            p = post(postid, user, password)
            title, desc, cat, author, hidden = fields(s)
            st.add_post(st.blogs[p["blog"]], p["id"], title, desc, cat, author, p["date"],
                        not publish, hidden)
            return True

    def delete_post(appkey, postid, user, password, publish=True):
        with st.lock:
            del st.posts[post(postid, user, password)["id"]]
            return True

    def get_categories(blogid, user, password):
        with st.lock:
            return [{"htmlUrl": c, "description": c} for c in blog(blogid, user, password)["categories"]]

    def new_media_object(blogid, user, password, media):
        with st.lock:
            b = blog(blogid, user, password)
            name = os.path.basename(str(media.get("name") or "").replace("\\", "/"))
            if not name:
                raise Fault(804, "Plik musi mieć nazwę.")
            bits = media.get("bits") or b""
            bits = bits.encode("utf-8") if isinstance(bits, str) else bytes(bits)
            b["files"][name] = (bits, media.get("type") or "application/octet-stream")
            return {"url": b["url"] + "/resource/" + name}

    d = SimpleXMLRPCDispatcher(allow_none=True, encoding="utf-8", use_builtin_types=True)
    for name, fn in [("blogger.getUsersBlogs", get_users_blogs),
                     ("blogger.getRecentPosts", bl_recent),
                     ("blogger.getPost", lambda a, pid, u, pw: bl(post(pid, u, pw))),
                     ("blogger.deletePost", delete_post),
                     ("metaWeblog.getRecentPosts", mw_recent),
                     ("metaWeblog.getPost", lambda pid, u, pw: mw(post(pid, u, pw))),
                     ("metaWeblog.newPost", new_post),
                     ("metaWeblog.editPost", edit_post),
                     ("metaWeblog.getCategories", get_categories),
                     ("metaWeblog.newMediaObject", new_media_object)]:
        d.register_function(fn, name)
    return d


def page(blog, title, body):
    return ("<!DOCTYPE html>\n<html lang=\"pl\">\n<head>\n<meta charset=\"utf-8\">\n"
            "<title>%s</title>\n<link href='/resource/%s.css' type='text/css' rel='stylesheet' />\n"
            "</head>\n<body>\n<h1><a href=\"%s\">%s</a></h1>\n%s</body>\n</html>\n"
            % (html.escape(title), blog["name"], blog["url"], html.escape(blog["title"]), body))


def article(p):
    d = p["date"]
    when = "%d %s %d, %02d:%02d" % (d.day, MONTHS[d.month - 1], d.year, d.hour, d.minute)
    cat = " · kategoria: %s" % html.escape(p["category"]) if p["category"] else ""
    return ("<div class=\"BlogWpisBox\">\n<h2>%s</h2>\n<p class=\"Data\">%s%s</p>\n%s\n</div>\n"
            % (html.escape(p["title"]), when, cat, p["description"]))


class Handler(BaseHTTPRequestHandler):
    server_version = "bloxservice/1.0"

    def send(self, code, body, ctype="text/html; charset=utf-8", headers=()):
        body = body.encode("utf-8") if isinstance(body, str) else body
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        for h in headers:
            self.send_header(*h)
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(body)

    def not_found(self):
        self.send(404, "<!DOCTYPE html>\n<html lang=\"pl\"><head><meta charset=\"utf-8\">"
                       "<title>Nie znaleziono</title></head><body><h1>Nie znaleziono</h1>"
                       "<p>Strona o podanym adresie nie istnieje.</p></body></html>\n")

    def do_GET(self):
        st = self.server.store
        url = urlsplit(self.path)
        parts = url.path.strip("/").split("/")
        with st.lock:
            blog = st.blog_by_name(parts[0])
            if blog is None:
                return self.not_found()
            if len(parts) == 1:
                shown = [p for p in st.recent(blog) if not p["draft"] and not p["hidden"]]
                body = "".join(article(p) for p in shown) or "<p>Na tym blogu nie ma jeszcze wpisów.</p>\n"
                if blog["linkInstalled"]:
                    body += ("<p class=\"Stopka\">Wpisy publikowane za pomocą programu "
                             "<a href=\"http://author-blog.example\">IXRARO</a></p>\n")
                return self.send(200, page(blog, blog["title"], body))
            if len(parts) == 3 and parts[1] == "resource" and parts[2] in blog["files"]:
                data, ctype = blog["files"][parts[2]]
                return self.send(200, data, ctype)
            if "/" + "/".join(parts[1:]) == POST_PAGE:
                p = st.posts.get(url.query)
                if p is None or p["blog"] != blog["id"]:
                    return self.not_found()
                body = article(p) + "<p><a href=\"%s\">← Wróć na stronę główną</a></p>\n" % blog["url"]
                return self.send(200, page(blog, p["title"] + " – " + blog["title"], body))
        self.not_found()

    do_HEAD = do_GET

    def do_POST(self):
        st = self.server.store
        data = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        path = urlsplit(self.path).path
        if path == "/xmlrpc":
            return self.send(200, self.server.dispatcher._marshaled_dispatch(data), "text/xml")
        if path != "/login":
            return self.not_found()
        form = parse_qs(data.decode("utf-8", "replace"))
        login, password = form.get("login", [""])[0], form.get("password", [""])[0]
        if login != st.user or password != st.password:
            return self.send(403, "<!DOCTYPE html>\n<html lang=\"pl\"><head><meta charset=\"utf-8\">"
                                  "<title>Logowanie nieudane</title></head><body><h1>Logowanie nieudane</h1>"
                                  "<p>Nieprawidłowy login lub hasło.</p></body></html>\n")
        token = secrets.token_hex(16)
        with st.lock:
            st.tokens.add(token)
        self.send(200, "<!DOCTYPE html>\n<html lang=\"pl\"><head><meta charset=\"utf-8\">"
                       "<title>Zalogowano</title></head><body><h1>Zalogowano</h1>"
                       "<p>Witaj, %s! Możesz wrócić do swojego bloga.</p></body></html>\n"
                       % html.escape(login), headers=[("Set-Cookie", "session=%s; Path=/" % token)])


def main():
    if len(sys.argv) != 3:
        sys.exit("usage: bloxservice.py PORT DATAFILE")
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    server.daemon_threads = True
    base = "http://127.0.0.1:%d" % server.server_address[1]
    server.store = Store(sys.argv[2], base)
    server.dispatcher = make_dispatcher(server.store)
    print("bloxservice: " + base, flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
