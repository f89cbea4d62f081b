"""Stand-in for the mail server's EWS endpoint (see README.md), HTTPS on localhost.

Usage: python3 ews_server.py STORE PORT PASSWORD

STORE holds one folder per mailbox address; its subfolders are mail folders and each .eml
file in them a message.  A user must be a mailbox of the store and give PASSWORD (Basic
authentication), else 401.  Requests are GETs with ?op=folders|items|mime|names; see
ExchangeWebServices.cs beside this file.  The certificate is the one setup.sh makes and
trusts, in ~/.config/mail-backup-wizard.
"""
import base64, http.server, os, ssl, sys, urllib.parse

CLASSES = {"Calendar": "IPF.Appointment", "Contacts": "IPF.Contact", "Tasks": "IPF.Task", "Notes": "IPF.StickyNote"}
CERTS = os.path.expanduser("~/.config/mail-backup-wizard")
STORE, PORT, PASSWORD = sys.argv[1], int(sys.argv[2]), sys.argv[3]


def messages(path):
    return sorted(n for n in os.listdir(path) if n.endswith(".eml"))


class Handler(http.server.BaseHTTPRequestHandler):
    def log_message(self, *args):
        pass

    def answer(self, status, body):
        self.send_response(status)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        auth = self.headers.get("Authorization", "")
        user, _, password = base64.b64decode(auth[6:]).decode().partition(":") if auth.startswith("Basic ") else ("", "", "")
        if not user or "/" in user or not os.path.isdir(os.path.join(STORE, user)) or password != PASSWORD:
            return self.answer(401, b"The user name or password is incorrect.")
        query = dict(urllib.parse.parse_qsl(urllib.parse.urlsplit(self.path).query, keep_blank_values=True))
        op, id = query.get("op"), query.get("id") or user
        path = os.path.join(STORE, id)
        if ".." in id.split("/") or not os.path.exists(path):
            return self.answer(404, b"The specified object was not found in the store.")
        if op == "folders":
            lines = ["%s/%s\t%s\t%d\t%s" % (id, n, CLASSES.get(n, "IPF.Note"), len(messages(os.path.join(path, n))), n)
                     for n in sorted(os.listdir(path)) if os.path.isdir(os.path.join(path, n))]
        elif op == "items":
            names = messages(path)
            offset = int(query["offset"])
            lines = [str(len(names))] + ["%s/%s" % (id, n) for n in names[offset:offset + int(query["max"])]]
        elif op == "mime":
            with open(path, "rb") as f:
                return self.answer(200, f.read())
        elif op == "names":
            lines = sorted(os.listdir(STORE))
        else:
            return self.answer(400, b"Unknown operation.")
        self.answer(200, "".join(l + "\n" for l in lines).encode())


server = http.server.ThreadingHTTPServer(("localhost", PORT), Handler)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(os.path.join(CERTS, "localhost.pem"), os.path.join(CERTS, "localhost.key"))
server.socket = context.wrap_socket(server.socket, server_side=True)
server.serve_forever()
